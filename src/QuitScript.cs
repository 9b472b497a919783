/*
 * Ends the running application when QuitGame is called.
 */
using UnityEngine;

public class QuitScript : MonoBehaviour
{
    public void QuitGame() {
        Application.Quit();
    }
}
