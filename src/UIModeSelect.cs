/*
 * Pressing Escape on the mode-select screen quits the application.
 */
using UnityEngine;

namespace Dalsatix
{
    public class UIModeSelect : MonoBehaviour
    {
        public void Update()
        {
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                Application.Quit();
            }
        }
    }
}
