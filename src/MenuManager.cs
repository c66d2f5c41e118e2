using System.Collections;
using UnityEngine;

public class MenuManager : SingeltonBase<MenuManager>
{
    /// <summary>
    /// After the delay, loads the gameplay scene and puts the game in the GAMEPLAY state.
    /// </summary>
    public IEnumerator LoadScene(float delay)
    {
        yield return new WaitForSeconds(delay);
        Application.LoadLevel("GamePlay");
        GameManager.Instance.ChangeState(GameManager.GameState.GAMEPLAY);
    }
}
