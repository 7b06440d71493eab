using UnityEngine;
using UnityEngine.UI;

//Used by UI in game to display your inventory numbers
public class UIDisplayer : MonoBehaviour
{
    private Inventory inventory;
    private Text text_component;

    private void Start()
    {
        text_component = GetComponent<Text>();
    }
    private void Update()
    {
        //Checks to see if the player exists
        if (GameObject.Find("Player") != null)
        {
            if (inventory == null) // is first time this object is ready to set the inventory component
            {
                inventory = GameObject.Find("Player").GetComponent<Inventory>();
            }
        }

        if (inventory != null)
        {
            if (text_component != null)
            {
                // Depending on which item this object is assigned to, will set its text to the corret value
                if (this.gameObject.name == "Rupees")
                {
                    text_component.text = "X " + inventory.GetRupees();
                }
                else if (this.gameObject.name == "Keys")
                {
                    text_component.text = "X " + inventory.GetKeys();
                }
                else if (this.gameObject.name == "Bombs")
                {
                    text_component.text = "X " + inventory.GetBombs();
                }
            }
            
        }


    }
}
