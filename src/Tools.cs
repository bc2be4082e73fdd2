using UnityEngine;
using UnityEngine.UI;

public static class Tools
{
    public static void SetLocale(Transform root, string childName, string localeId)
    {
        foreach (var child in root.GetComponentsInChildren<Transform>(true))
        {
            if (child.name != childName)
            {
                continue;
            }

            var text = child.GetComponent<Text>();
            if (text != null)
            {
                text.text = Locale.GetText(localeId);
            }

            var mesh = child.GetComponent<TextMesh>();
            if (mesh != null)
            {
                mesh.text = Locale.GetText(localeId);
            }
        }
    }

    public static void SetActive(Component component, bool active)
    {
        if (component != null)
        {
            component.gameObject.SetActive(active);
        }
    }
}
