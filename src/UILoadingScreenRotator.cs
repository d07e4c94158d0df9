/*
 * Rotates the object about its back axis at 20 degrees per second, scaled by frame time.
 */
using UnityEngine;

public class UILoadingScreenRotator : MonoBehaviour
{
    #region PRIVATE_METHODS

    private void Update()
    {
        transform.Rotate(Vector3.back, Time.deltaTime * 20f);
    }
    #endregion
}
