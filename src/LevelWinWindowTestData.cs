/*
 * Plain serializable container of one flag and two integers, without behavior.
 */
using System;

[Serializable]
public class LevelWinWindowTestData
{
    public bool NewMode;
    public int SeashellCount;
    public int ShareTestMode;
}
