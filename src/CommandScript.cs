/*
 * Parses console commands typed into a UI text field and applies them to the game. Commands cover
 * spawning and clearing entities, setting time, health, hunger and speed, teleporting, toggling
 * the player collider, loading and storing structures, giving items, exploring and capturing
 * chunks, and changing dimension. InputCommand splits the text on '.' into a command word and
 * positional arguments, runs the first matching branch and returns. SendFeedback adds a
 * timestamped, coloured line to the feedback text.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CommandScript : MonoBehaviour
{
    public GameObject player;
    public string commandInput;
    public GameObject commandInputField;
    public GameObject commandFeedback;


    /// <summary>
    /// Arguments are read by fixed position: "spawn.&lt;name&gt;.3.5" spawns at (3, 5). A '.'
    /// inside a value such as "3.5" splits it into two arguments.
    /// </summary>
    public void InputCommand()
    {
        commandInput = commandInputField.GetComponent<Text>().text;
        string[] splitCommand = commandInput.Split('.');
        if(splitCommand[0] == "clear")
        {
            // Reports the count returned by ClearEntities.
            SendFeedback("Removed (" + gameObject.GetComponent<SpawningSystem>().ClearEntities() + ") entities", false);
            return;
        }
        if (splitCommand[0] == "spawn")
        {
            Vector3 temp = new Vector3();
            // Only x and y are parsed; z stays 0 from the new Vector3.
            if(float.TryParse(splitCommand[2], out temp.x) && float.TryParse(splitCommand[3], out temp.y))
            {
                if(gameObject.GetComponent<SpawningSystem>().SpawnEntity(splitCommand[1], temp))
                {
                    SendFeedback("Spawned entity: (" + splitCommand[1] + ") at position: " + temp, false);
                }
                else
                {
                    SendFeedback("Invalid entity name", true);
                }
            }
            else
            {
                SendFeedback("Invalid spawning coordinates", true);
            }
            return;
        }
        if(splitCommand[0] == "explore")
        {
            SaveFileManager SFM = Camera.main.GetComponent<SaveFileManager>();
            int x, y;
            // On either axis, a value above 10 only adds a warning; ExploreChunks still runs with
            // (x, y).
            if (int.TryParse(splitCommand[1], out x) && splitCommand.Length > 2 && int.TryParse(splitCommand[2], out y))
            {
                if(x > 10 || y > 10)
                {
                    SendFeedback("This will take a while. You won't be able to generate any new terrain and you will experience" +
                        " significant drop in performance while this procedure is being carried out. Press F1 to view the procedures progress", false);

                }
                SFM.ExploreChunks(new Vector2Int(x,y));
                SendFeedback("Exploring chunks...", false);
            }
            else
            {
                SendFeedback("Please input valid x and y values", true);
            }
            return;
        }
        if(splitCommand[0] == "captureChunk")
        {
            Vector2Int chunkPos = new Vector2Int(int.Parse(splitCommand[1]), int.Parse(splitCommand[2]));
            // The capture name joins "command", the chunk position and the current second, for
            // example "command(2, 3)41".
            GameObject.Find("Minimap Camera").GetComponent<MinimapScript>().Capture(chunkPos, "command" + chunkPos.ToString() + System.DateTime.Now.Second);
            SendFeedback("Captured chunk with coordinates: " + chunkPos, false);
            return;
        }
        if(splitCommand[0] == "time")
        {
            int time = 0;
            if (int.TryParse(splitCommand[1], out time))
            {
                time = int.Parse(splitCommand[1]);
                // Time is in minutes of a 1440-minute day. Values of 1440 or more, or below 0,
                // become 0: time.1500 sets 0 and time.720 sets 12:00.
                if(time >= 1440 || time < 0)
                {
                    time = 0;
                }
                SendFeedback("time set to: " + time, false);
                gameObject.GetComponent<DayNightCycle>().time = time;
            }
            else
            {
                SendFeedback("Time must be integer between 0 and 1440", true);
            }
            return;
        }
        if (splitCommand[0] == "health")
        {
            int health = 0;
            if(int.TryParse(splitCommand[1], out health))
            {
                SendFeedback("Health set to: " + splitCommand[1], false);
                // Health is set directly; UpdatePlayerHealth clamps only the bar index, and a
                // value below 1 runs the death sequence.
                player.GetComponent<CombatSystem>().playerHealth = health;
                player.GetComponent<CombatSystem>().UpdatePlayerHealth();
            }
            else
            {
                SendFeedback("Health must be a valid integer", true);
            }

            return;
        }
        if (splitCommand[0] == "hunger")
        {
            int hunger = 0;
            if(int.TryParse(splitCommand[1], out hunger))
            {
                SendFeedback("Hunger set to: " + splitCommand[1], false);
                // Hunger is set directly and then shown through UpdatePlayerHunger.
                player.GetComponent<CombatSystem>().playerHunger = hunger;
                player.GetComponent<CombatSystem>().UpdatePlayerHunger();
            }
            else
            {
                SendFeedback("Hunger must be a valid integer", true);
            }
            return;
        }
        if (splitCommand[0] == "tp")
        {
            // Both coordinates must be strictly inside ±maxDFromOrigin. The player's z is kept, so
            // its depth does not change.
            int terrainSize = GetComponent<TerrainScript>().maxDFromOrigin;
            if (Mathf.Abs(int.Parse(splitCommand[1])) < terrainSize && Mathf.Abs(int.Parse(splitCommand[2])) < terrainSize)
            {
                player.transform.position = new Vector3(int.Parse(splitCommand[1]), int.Parse(splitCommand[2]), player.transform.position.z);
                SendFeedback("Teleported to (x: +" + splitCommand[1] + ", y:" + splitCommand[2] + ")", false);
                return;
            }
            else
            {
                SendFeedback("Coordinates are too far away", true);
                return;
            }
        }
        if(splitCommand[0] == "speed")
        {
            // The sign is dropped, so speed.-5 sets 5, and sizes above 100 are refused. Both the
            // default and the current move speed change.
            if (Mathf.Abs(int.Parse(splitCommand[1])) > 100)
            {
                SendFeedback("Speed selected is too fast! Max speed is 100", true);
            }
            else
            {
                GameObject.Find("Player").GetComponent<PlayerMovement>().defaultMoveSpeed = Mathf.Abs(int.Parse(splitCommand[1]));
                GameObject.Find("Player").GetComponent<PlayerMovement>().moveSpeed = Mathf.Abs(int.Parse(splitCommand[1]));
                SendFeedback("Speed set to (" + splitCommand[1] + ")", false);
            }
            return;
        }
        if(splitCommand[0] == "collider")
        {
            // Only "on" or "off" return here; any other argument falls through the remaining
            // checks to "Command not recognised".
            if(splitCommand[1] == "on" || splitCommand[1] == "off")
            {
                if(splitCommand[1] == "on")
                {
                    GameObject.Find("Player").GetComponent<Collider2D>().enabled = true;
                    SendFeedback("Collider turned (on)", false);
                }
                else
                {
                    GameObject.Find("Player").GetComponent<Collider2D>().enabled = false;
                    SendFeedback("Collider turned (off)", false);
                }
                return;
            }
        }
        if(splitCommand[0] == "ldstruct")
        {
            // Takes a structure name, then x and y, which form the position passed to
            // PaintStructure.
            GetComponent<TerrainScript>().PaintStructure(splitCommand[1], new Vector2Int(int.Parse(splitCommand[2]), int.Parse(splitCommand[3])), 1);
            SendFeedback("Loaded Structure: (" + splitCommand[1] + ") at (x:" + splitCommand[2] + ", y:" + splitCommand[3] + ")", false);
            return;
        }
        if (splitCommand[0] == "stostruct")
        {
            gameObject.GetComponent<SaveFileManager>().StoreStructure(splitCommand[1], new Vector2Int(int.Parse(splitCommand[2]), int.Parse(splitCommand[3])));
            SendFeedback("Stored Structure as: (" + splitCommand[1] + ") at (x:" + splitCommand[2] + ", y:" + splitCommand[3] + ")", false);
            return;
        }
        if(splitCommand[0] == "give")
        {
            // Finds the item by exact name in SaveFileManager's itemList. Tools and equipment
            // start at their defined durability, other items at 0, and the third argument is the
            // amount.
            List<ItemObject> itemList = GameObject.Find("Main Camera").GetComponent<SaveFileManager>().itemList;
            for (int i = 0; i < itemList.Count; i++)
            {
                if(itemList[i].name == splitCommand[1])
                {
                    int durability = 0;
                    if (itemList[i].type == ItemType.Tool || itemList[i].type == ItemType.Equipment)
                    {
                        if(itemList[i].type == ItemType.Tool)
                        {
                            durability = ((ToolObject)itemList[i]).durability;
                        }
                        else
                        {
                            durability = ((EquipmentObject)itemList[i]).durability;
                        }
                        
                    }
                    player.GetComponent<InventorySystem>().inventory.AddItem(itemList[i], int.Parse(splitCommand[2]), durability);
                    SendFeedback("Given: (" + splitCommand[1] + " x " + splitCommand[2] + ")", false);
                    return;
                }
            }
            SendFeedback("Item not recognised. You have misspelled the item name or the item does not exist", true);
            return;

        }
        if (splitCommand[0] == "warp")
        {
            // Only "overworld" and "caves" are accepted. The else below catches every command word
            // not matched by an earlier branch.
            List<string> validDimensions = new List<string>();
            validDimensions.Add("overworld");
            validDimensions.Add("caves");
            if (!validDimensions.Contains(splitCommand[1]))
            {
                SendFeedback("Dimension not recognised", true);
                return;
            }
            GetComponent<TerrainScript>().WarpDimension(splitCommand[1]);
            SendFeedback("Warping to dimension: (" + splitCommand[1] + ")", false);
            return;
        }
        else
        {
            SendFeedback("Command not recognised", true);
            return;
        }
    }
    /// <summary>
    /// Errors go to the error log in red, everything else to the normal log in white. The timestamp
    /// is the time of day cut at the '.' before the fractions, for example [14:03:27]. Lines pile
    /// up in the feedback text and nothing removes them.
    /// </summary>
    public void SendFeedback(string text, bool isError)
    {
        string color = "";
        if (isError)
        {
            Debug.LogError(text);
            color = "red";
        }
        else
        {
            Debug.Log(text);
            color = "white";
        }

        string feedback = commandFeedback.GetComponent<Text>().text;

        string t = System.DateTime.Now.TimeOfDay.ToString().Split('.')[0];

        feedback = feedback + "<color=" + color + ">" + "[" +  t + "]" + text + "</color>" + "\n";

        commandFeedback.GetComponent<Text>().text = feedback;
    }
}
