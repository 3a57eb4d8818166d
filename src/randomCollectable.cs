/*
 * Spawns copies of toBeGenerated as children of this object at random free spots while play is on.
 * Start schedules Generate every three seconds and takes the four boundary transforms from the
 * objects tagged Border. Each spawn tries random positions until the prefab's bounds overlap
 * neither ground nor players.
 */
using UnityEngine;

public class randomCollectable : MonoBehaviour
{

    public enum stateFlag
    {
        Active = 1,
        Captured = 0,
        inActive = -1
    }
    public GameObject toBeGenerated;

    public LayerMask groundLayers;
    public LayerMask players;

    public Transform UpperBoundary;
    public Transform LowerBoundary;
    public Transform RightBoundary;
    public Transform LeftBoundary;

    private bool activeFlag;

    // Use this for initialization
    void Start()
    {
        // The first call comes after three seconds, then one every three seconds. Generate skips
        // any call made while the state is not OnPlay.
        InvokeRepeating("Generate", 3.0f, 3.0f);
        GameObject[] borders = GameObject.FindGameObjectsWithTag("Border");
        // At least four objects tagged Border must exist, or these indices fail.
        LeftBoundary = borders[3].transform;
        RightBoundary = borders[2].transform;
        UpperBoundary = borders[1].transform;
        LowerBoundary = borders[0].transform;
    }

    // Update is called once per frame
    void Update()
    {
        if(!activeFlag)
        {
            activeFlag = true;
        }
    }
    private void Generate()
    {
        if (CameraMove.game_state == GameState.OnPlay)
        {
            // With one child present a second one is still spawned, so at most two children exist
            // at once.
            if (transform.childCount > 1)
            {
                return;
            }
            activeFlag = true;


            Vector2 left_bottom;
            Vector2 right_top;
            Vector2 pos;
            // Gives up after 100 blocked attempts, and nothing spawns that round.
            int tries = 100;
            do{
                if (tries-- == 0)
                    return;
                // The integer overload excludes its maximum, so x is a whole number from -8 to 7
                // and y from -4 to 3.
                pos = new Vector2(Random.Range(-8, 8),
                                  Random.Range(-4, 4));
                Vector3 new_object_size = toBeGenerated.GetComponent<Renderer>().bounds.size;
                // A box the size of the prefab's renderer bounds, centred on pos, is what the
                // overlap tests check.
                left_bottom = new Vector2(pos.x - new_object_size.x/2f, pos.y - new_object_size.y/2f);
                right_top = new Vector2(pos.x + new_object_size.x/2f, pos.y + new_object_size.y/2f);
            }while(Physics2D.OverlapArea(left_bottom, right_top, groundLayers) || Physics2D.OverlapArea(left_bottom, right_top, players));
            GameObject tempObj = Instantiate(toBeGenerated);
            tempObj.transform.position = pos;
            tempObj.transform.SetParent(transform);
        }
    }
}
