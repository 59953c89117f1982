/*
 * Des removes this object when some other code calls it.
 */
using UnityEngine;

public class SplashDestroy : MonoBehaviour {

    public void Des()
    {
        Destroy(gameObject);

    }

    void Update () {}
}
