using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Fills the Text beside it with the string stringID names in the current language, again on every
/// language change and whenever stringID is set.
/// </summary>
public class LocalizationLabel : MonoBehaviour
{
    [SerializeField] string id;

    public string stringID
    {
        get { return id; }
        set { id = value; Refresh(); }
    }

    void OnEnable()
    {
        LM.onChangedLanguage += Refresh;
        Refresh();
    }

    void Start()
    {
        Refresh();
    }

    void OnDisable()
    {
        LM.onChangedLanguage -= Refresh;
    }

    void Refresh()
    {
        if (string.IsNullOrEmpty(id) || LM.inst == null || !gameObject.activeInHierarchy)
            return;
        Text label = GetComponent<Text>();
        if (label != null)
            label.text = LM.inst.GetLocalizedString(id, label);
    }
}
