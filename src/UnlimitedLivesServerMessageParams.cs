/*
 * Parameters of UnlimitedLivesServerMessage; JsonUtility serializes both public fields.
 */
using System;

[Serializable]
public class UnlimitedLivesServerMessageParams
{
    public string ppid;
    public string type;
}
