using System.Reflection;
using UnityEngine;

/// <summary>
/// The prefabs under Resources/MenusNew/SubMenusNew, built in code. The art is a blank placeholder:
/// each button, star and label is a plain object named after the field that holds it.
/// </summary>
public static class SubMenusNew
{
    [ResourcePath("MenusNew/SubMenusNew/HINT")]
    static GameObject Hint()
    {
        return Menu<LevelHintMenu>("HINT");
    }

    [ResourcePath("MenusNew/SubMenusNew/LEVELCOMPLETE")]
    static GameObject LevelComplete()
    {
        return Menu<LevelCompleteMenuLocalize>("LEVELCOMPLETE");
    }

    [ResourcePath("MenusNew/SubMenusNew/IAP_Result")]
    static GameObject IAPResult()
    {
        return Menu<IAPResultHandler>("IAP_Result");
    }

    [ResourcePath("MenusNew/SubMenusNew/NoVideoAvailable")]
    static GameObject NoVideoAvailable()
    {
        GameObject menu = new GameObject("NoVideoAvailable");
        Child(menu, "message", typeof(UILabel)).GetComponent<UILabel>().text = "No video available";
        return menu;
    }

    static GameObject Menu<T>(string name) where T : Component
    {
        GameObject menu = new GameObject(name);
        Wire(menu.AddComponent<T>());
        return menu;
    }

    /// <summary>
    /// Fills each public object and widget field that is still empty with a child named after it,
    /// as the inspector would. Each object gets a label that shows its name.
    /// </summary>
    public static void Wire(Component script)
    {
        foreach (FieldInfo field in script.GetType().GetFields())
        {
            if (field.GetValue(script) != null)
                continue;
            if (field.FieldType == typeof(GameObject))
            {
                GameObject child = Child(script.gameObject, field.Name, typeof(UILabel));
                child.GetComponent<UILabel>().text = field.Name;
                field.SetValue(script, child);
            }
            else if (field.FieldType.IsSubclassOf(typeof(MonoBehaviour)))
            {
                field.SetValue(script, Child(script.gameObject, field.Name, field.FieldType).GetComponent(field.FieldType));
            }
        }
    }

    public static GameObject Child(GameObject parent, string name, System.Type component)
    {
        GameObject child = new GameObject(name);
        child.transform.parent = parent.transform;
        child.AddComponent(component);
        return child;
    }
}
