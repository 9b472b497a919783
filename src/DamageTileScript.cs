/*
 * Hurts the player by damage points as soon as the player enters this trigger, and again every
 * damageInterval seconds while the player stays inside. currentRoutine marks a running damage
 * chain, so a repeated entry never starts a second one.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DamageTileScript : MonoBehaviour
{
    public float damageInterval = 1;
    public Collider2D myCollider;
    Coroutine currentRoutine;
    GameObject player;
    public int damage;
    public bool isTouching = false;

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.gameObject == player)
        {
            isTouching = true;
            if (currentRoutine == null)
            {
                currentRoutine = StartCoroutine(Damage());
            }
        }
    }
    private void OnTriggerExit2D(Collider2D collision)
    {
        if (collision.gameObject == player)
        {
            isTouching = false;
        }
    }
    // Start is called before the first frame update
    void Start()
    {
        player = GameObject.Find("Player");
    }

    /// <summary>
    /// After each wait the routine starts a fresh copy of itself if the player is still touching.
    /// Otherwise it clears currentRoutine so the next entry can start it again.
    /// </summary>
    IEnumerator Damage()
    {
        player.GetComponent<CombatSystem>().AddHealthPoints(-damage);
        yield return new WaitForSeconds(damageInterval);
        if (isTouching)
        {
            currentRoutine = StartCoroutine(Damage());
        }
        else
        {
            currentRoutine = null;
        }
    }
}
