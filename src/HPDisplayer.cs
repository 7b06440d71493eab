/*
 * Shows Player.hp as a row of heart prefabs, each holding a fill level of 0, 0.5 or 1 in its
 * Animator float "hp_in_heart". The first Update builds one heart per point of Player.max_hp.
 * After that, each frame adds hearts when max_hp grows and walks curr_heart_index along the row
 * half a point at a time until the hearts match the change in Player.hp since the last frame.
 * curr_heart_index marks the heart that is currently being drained or refilled.
 */
using System.Collections.Generic;
using UnityEngine;

public class HPDisplayer : MonoBehaviour
{
    public GameObject heart_prefab;
    int curr_heart_index;
    /// <summary>
    /// Spacing in local units: heart i sits at x = 35 * i - 200, so the third heart (i = 2) is at
    /// -130.
    /// </summary>
    const int heart_width = 35;

    List<GameObject> hearts = new List<GameObject>();
    float curr_hp;
    bool initialized_hp = false;

    // Update is called once per frame
    void Update()
    {
        if (!initialized_hp)
        {
            InitializeHP();
            curr_hp = Player.hp;
            initialized_hp = true;
        }
        // add more hearts if player has more HP than current ones
        if (hearts.Count < Player.max_hp)
        {
            // i starts at the last existing index and is pre-incremented, so each new heart gets
            // its own index; new hearts start empty.
            int i = hearts.Count - 1;
            while (hearts.Count < Player.max_hp)
            {
                hearts.Add(Instantiate(heart_prefab, this.transform));
                hearts[++i].GetComponent<Animator>().SetFloat("hp_in_heart", 0);
                hearts[i].transform.localPosition = new Vector3(heart_width * i - 200, 20, 0);
            }
        }
        // if current HP decreases, deplete hearts
        if(curr_hp > Player.hp)
        {
            float diff = curr_hp - Player.hp;
            // Each half point of change moves one heart a half step. Example: losing 1 hp from a
            // full heart goes 1 → 0.5 → 0, and the index then moves one heart left.
            for (float i = 0; i < diff; i += 0.5f)
            {
                GameObject heart = hearts[curr_heart_index];
                if (heart.GetComponent<Animator>().GetFloat("hp_in_heart") == 1)
                {
                    heart.GetComponent<Animator>().SetFloat("hp_in_heart", 0.5f);
                }
                else if (heart.GetComponent<Animator>().GetFloat("hp_in_heart") == 0.5f)
                {
                    heart.GetComponent<Animator>().SetFloat("hp_in_heart", 0);
                    if(curr_heart_index > 0)
                    {
                        curr_heart_index--;
                    }
                }
                else
                {
                    // An already empty heart absorbs no damage: diff grows by 0.5 so the loop runs
                    // one extra step after moving left. At index 0 the index stays put.
                    diff += 0.5f;
                    if(curr_heart_index > 0)
                    {
                        curr_heart_index--;
                    }
                }
            }
            curr_hp = Player.hp;
        }
        // increase heart depletion if current HP increases
        else if (curr_hp < Player.hp)
        {
            float diff = Player.hp - curr_hp;
            for (float i = 0; i < diff; i += 0.5f)
            {
                GameObject heart = hearts[curr_heart_index];
                if (heart.GetComponent<Animator>().GetFloat("hp_in_heart") == 0)
                {
                    heart.GetComponent<Animator>().SetFloat("hp_in_heart", 0.5f);
                }                
                else if (heart.GetComponent<Animator>().GetFloat("hp_in_heart") == 0.5f)
                {
                    heart.GetComponent<Animator>().SetFloat("hp_in_heart", 1f);
                    if (curr_heart_index < hearts.Count - 1)
                    {   
                        curr_heart_index++;
                    }
                }
                else
                {
                    // The same rule applies when healing: a full heart absorbs nothing, so the
                    // loop runs one extra step while the index moves right, stopping at the last
                    // heart.
                    diff += 0.5f;
                    if (curr_heart_index < hearts.Count - 1)
                    {
                        curr_heart_index++;
                    }
                        
                }                
            }
            curr_hp = Player.hp;
        }
        
    }

    void InitializeHP()
    {
        curr_heart_index = 0;
        while (curr_heart_index < Player.max_hp)
        {
            hearts.Add(Instantiate(heart_prefab, this.transform));
            hearts[curr_heart_index].transform.localPosition = new Vector3(heart_width * curr_heart_index - 200, 20, 0);
            curr_heart_index++;
        }
        // The loop leaves the index equal to max_hp, so it is decremented to point at the last
        // heart.
        curr_heart_index--;
    }
}
