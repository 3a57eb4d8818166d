/*
 * Moves this object up and down between a menu height and a play height, and holds game_state, the
 * static state every other script reads. Update turns joystick 1 buttons into transitions: from
 * StartMenu it starts move, and from Pause it resumes play or starts move_back, which chains into
 * bounce. Each transition sets Moving first, so Update ignores input until the coroutine writes
 * OnPlay or StartMenu at its end.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public enum GameState
{
    StartMenu, Pause, OnPlay, Moving, Won
};
public class CameraMove : MonoBehaviour
{
    private float time = 0.0000001f;
    private float step = -0.1f;
    private float step_back = 0.1f;
    public static GameState game_state = GameState.StartMenu;
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        if (game_state == GameState.Moving)
            return;
        if (game_state == GameState.StartMenu)
        {
            if (Input.GetKeyDown(KeyCode.Joystick1Button2))
            {
                game_state = GameState.Moving;
                // Reset before each run because move changes step and leaves it changed.
                time = 0.0000001f;
                step = -0.1f;
                StartCoroutine(move());
            }
        }
        if (game_state == GameState.Pause)
        {
            // The first child stays shown for every paused frame and is hidden again by either
            // exit button.
            transform.GetChild(0).gameObject.SetActive(true);
            if (Input.GetKeyDown(KeyCode.Joystick1Button1))
            {
                game_state = GameState.Moving;
                time = 0.0000001f;
                transform.GetChild(0).gameObject.SetActive(false);
                StartCoroutine(move_back());
            }
            if (Input.GetKeyDown(KeyCode.Joystick1Button2))
            {
                transform.GetChild(0).gameObject.SetActive(false);
                game_state = GameState.OnPlay;
            }
        }
    }

    /// <summary>
    /// The step is subtracted, so the starting -0.1 first lifts the object. From y=35, step becomes
    /// -0.095 and it rises 0.095, then rises less each tick until step turns positive after 20
    /// ticks. It then falls, speeding up while above 10 and at a fixed speed below. Above 36.5,
    /// step is forced to 0.5, so the fall starts at once.
    /// </summary>
    IEnumerator move()
    {
        while (transform.position.y > 0.05)
        {
            if (transform.position.y > 36.5)
            {
                step = 0.5f;
            }
            if (transform.position.y > 10f)
            {
                step += 0.005f;
            }
            yield return new WaitForSeconds(time);
            transform.position -= new Vector3(0f, step, 0f);
        }
        game_state = GameState.OnPlay;
    }
    IEnumerator move_back()
    {
        while (transform.position.y < 36f)
        {
            step_back += 0.005f;
            yield return new WaitForSeconds(time);
            transform.position += new Vector3(0f, step_back, 0f);
        }
        // step_back stays negative after this, so a later return starts by moving down until the
        // increments turn it positive.
        step_back = -0.05f;
        StartCoroutine(bounce());
    }

    IEnumerator bounce()
    {
        // Moves by step_back, which move_back left at -0.05, so the object sinks to 35 before the
        // menu takes input again.
        while (transform.position.y > 35)
        {
            yield return new WaitForSeconds(time);
            transform.position += new Vector3(0f, step_back, 0f);
        }
        game_state = GameState.StartMenu;
    }
}
