// Stand-in for the fracturing plug-in's component: a breakable object of the map. The real plug-in
// splits the mesh into flying chunks; here breaking apart deactivates the whole object.
using UnityEngine;

public class FracturedObject : MonoBehaviour
{
    public void Explode()
    {
        gameObject.SetActive(false);
    }
}
