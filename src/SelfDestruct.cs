using UnityEngine;

/// <summary>
/// Removes the object once its layer-0 animation has played through past one full loop and no
/// transition is running.
/// </summary>
public class SelfDestruct : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        if (GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).normalizedTime > 1.0f && !GetComponent<Animator>().IsInTransition(0))
        {
            Destroy(gameObject);
        }
    }
}
