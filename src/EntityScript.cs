using System.Collections;
using UnityEngine;
using System.Collections.Generic;

public class EntityScript : MonoBehaviour
{
    public int health = 100;
    public string prefabName;
    public bool isGroundItem;
    public List<LootItem> entityDrops;
    public Animator animator;
    public bool isDead = false;
    public bool hasBeenSaved = false;

    /// <summary> Checks if entity should be destroyed </summary>
    public void UpdateHealth()
    {
        // Runs on every health change; isDead keeps the drops and the death coroutine to once.
        if(health <= 0 && !isDead)
        {
            for(int i = 0; i < entityDrops.Count; i++)
            {
                // Each drop rolls on its own, so a probability of 1 or more always drops and 0
                // drops only when Random.value returns exactly 0.
                if(Random.value <= entityDrops[i].probability)
                {
                    GameObject.Find("Player").GetComponent<BuildSystem>().DropItem(entityDrops[i].item, 0, this.transform.position);
                }
            }
            isDead = true;
            StartCoroutine(Die());
        }
    }

    public void AddHealthPoints(int amount)
    {
        if(amount < 0)
            Debug.Log("FLEE");
        health += amount;
        UpdateHealth();
    }

    public void SetHealth(int amount)
    {
        health = amount;
        UpdateHealth();
    }

    IEnumerator Die()
    {
        animator.SetBool("isMoving", false);
        animator.SetBool("isDying", true);
        // The object stays alive one second so the isDying animation can play before Destroy.
        yield return new WaitForSeconds(1);

        // ************* allow time for death animation *************** //

        Destroy(gameObject);
    }
}
