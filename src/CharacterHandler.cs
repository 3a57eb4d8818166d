using UnityEngine;

/// <summary>
/// Holds no behaviour yet.
/// </summary>
public class CharacterHandler : MonoBehaviour
{
    private Vector3 Position;
    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

}
