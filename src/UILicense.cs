/*
 * Escape returns from the license screen through UITitle.Instance.ButtonLicenseBack.
 */
using UnityEngine;

namespace Dalsatix
{
    public class UILicense : MonoBehaviour
    {
        public void Update()
        {
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                UITitle.Instance.ButtonLicenseBack();
            }
        }
    }
}
