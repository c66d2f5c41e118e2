using UnityEngine;

/// <summary>
/// Opens the sub-menu that the game ships for a state, and hides, shows or destroys the level's HUD.
/// </summary>
public class SubMenusManager : SingeltonBase<SubMenusManager>
{
    private GameObject hud;
    private GameObject currentMenu;

    /// <summary>
    /// A state with a prefab replaces the open menu; GAMEPLAY closes it; any other state leaves it.
    /// </summary>
    public void SwitchMenu(GameManager.GameState state)
    {
        if (state == GameManager.GameState.GAMEPLAY)
        {
            Destroy(currentMenu);
            return;
        }
        Object menu = Resources.Load("MenusNew/SubMenusNew/" + state);
        if (menu != null)
        {
            Destroy(currentMenu);
            currentMenu = Instantiate(menu) as GameObject;
        }
    }

    public void SetHud(GameObject hudObject)
    {
        hud = hudObject;
    }

    public void EnableHud()
    {
        if (hud)
            hud.SetActive(true);
    }

    public void DisableHud()
    {
        if (hud)
            hud.SetActive(false);
    }

    public void DestroyHud()
    {
        Destroy(hud);
    }
}
