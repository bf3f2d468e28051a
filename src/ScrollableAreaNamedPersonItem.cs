using System.Collections.Generic;
using SocialArea;
using UnityEngine;

/// <summary>
/// A row of a social list with slots for several persons; each slot shows a name.
/// </summary>
public abstract class ScrollableAreaNamedPersonItem : MonoBehaviour
{
    [SerializeField]
    protected TextMeshController[] _nameTextMesh;

    /// <summary>
    /// Fills the slots from a list of persons; slot i shows person i.
    /// </summary>
    public void Refresh(object dataObject)
    {
        List<PersonDispalyData> persons = dataObject as List<PersonDispalyData>;
        if (persons == null)
            return;

        for (int i = 0; i < persons.Count; i++)
        {
            RefreshTexts(persons[i], i);
        }
    }

    protected virtual void RefreshTexts(PersonDispalyData data, int index)
    {
        if (_nameTextMesh != null && index < _nameTextMesh.Length)
        {
            _nameTextMesh[index].Text = data.Name;
            _nameTextMesh[index].Commit();
        }
    }
}
