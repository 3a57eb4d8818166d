using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Projectile that travels in the direction the player last faced when it spawned.
/// </summary>
public class FireIteration : MonoBehaviour
{

    public Transform explosion;

    private int direction;
    public LayerMask groundLayers;
    public LayerMask player;
    public Transform playerName;
    // Start is called before the first frame update
    void Start()
    {
        // Read once, so later turns of the player do not steer a bolt already in flight.
        direction = (int)playerName.GetComponent<PlayerController>().PlayerDirection;
    }

    // Update is called once per frame
    void Update()
    {
        transform.position += new Vector3(0.05f * direction, 0, 0);

        Collider2D inPlayer = Physics2D.OverlapCircle(transform.position, 0.18f, player);
        Debug.Log("parent name ");
        // Hits on playerName, the player that fired it, are skipped by name, so a bolt does
        // not explode on its shooter.
        if (inPlayer == null || inPlayer.gameObject.name != playerName.gameObject.name)
        {
            if (inPlayer != null)
                print("col name" + inPlayer.gameObject.name);
            if (Physics2D.OverlapCircle(transform.position, 0.18f, groundLayers) || Physics2D.OverlapCircle(transform.position, 0.18f, player))
            {
                Instantiate(explosion, transform.position, new Quaternion());
                Destroy(gameObject);
            }
        }

    }
    /// <summary>
    /// Timed three-second detonation; nothing shown starts this coroutine.
    /// </summary>
    IEnumerator move()
    {
        yield return new WaitForSeconds(3);
        Instantiate(explosion, transform.position, new Quaternion());
        Destroy(gameObject);
    }
}
