/*
 * Holds a furnace's input and output slots, its chosen recipe and its fuel. Smelt is a coroutine
 * that adds speed per second to a local progress value each frame while fuel is above zero.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FurnaceScript : MonoBehaviour
{
    public List<InventorySlot> inputItems = new List<InventorySlot>();
    public List<InventorySlot> outputItems = new List<InventorySlot>();
    public RecipeObject selectedRecipe;
    public int fuel;
    public float speed = 1;
    
    public IEnumerator Smelt()
    {
        float currentProgress = 0;
        while (fuel > 0)
        {
            currentProgress += Time.deltaTime * speed;
            yield return null;
        }
        yield return null;
    }
}
