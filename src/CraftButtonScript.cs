/*
 * Button handlers for crafting: one selects this button's recipe through GameEvents; the other
 * crafts the recipe currently selected in the player's InventorySystem.
 */
using UnityEngine;

public class CraftButtonScript : MonoBehaviour
{
    public InventoryObject inventory;
    
    public RecipeObject recipe;
    public void CraftButtonClick()
    {
        
        GameObject player = GameObject.Find("Player");
       

        

        player.GetComponent<InventorySystem>().inventory.Craft(player.GetComponent<InventorySystem>().selectedRecipe);

        
    }
    public void SelectcraftButtonClick()
    {
        Debug.Log("selected craft: " + recipe.products[0]);
        GameEvents.current.SetSelectedRecipe(recipe);
    }
}
