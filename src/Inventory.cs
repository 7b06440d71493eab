/*
 * Keeps the player's rupee, bomb and key counts between 0 and MAX_INVENTORY_ITEM, and the list of
 * sub weapons that can fill the B slot. Add methods clamp at the cap through CheckForMax, and
 * Subtract methods clamp at 0. MaxStats saves the counts and fills them, and RevertStats restores
 * what MaxStats saved, so the two must be called in that order. AddWeapon, RemoveWeapon and
 * CycleWeapon keep weaponB and currWeapon in step with the list and toggle the icon under
 * /Canvas/ScorePanel/B/ whose name matches the weapon.
 */
using System.Collections.Generic;
using UnityEngine;

public class Inventory : MonoBehaviour {

    //Statics
    public static int MAX_INVENTORY_ITEM = 255;

    //Lists
    private List<Weapon> available_weapons = new List<Weapon>();

    //Inventory
    private int rupee_count;
    private int bomb_count;
    private int key_count;

    /// <summary>
    /// Snapshot written by MaxStats and read back by RevertStats; these stay 0 until MaxStats has
    /// run.
    /// </summary>
    private int temp_rupee_count;
    private int temp_bomb_count;
    private int temp_key_count;

    //Indexes
    private int currWeapon;

    //Weapons
    public Weapon weaponA; //Will most likely be a sword in all cases
    /// <summary>
    /// Weapon used by Player on the Z key; if set in the inspector, Start adds it to the list and
    /// shows its icon.
    /// </summary>
    public Weapon weaponB; 
    public Weapon bow;
    /// <summary>
    /// AddWeapon stores these fields, not the weapon passed to it, which only supplies a tag.
    /// </summary>
    public Weapon bomb;
    public Weapon boomerang;

    //======================================================================
    // Start
    //======================================================================
    private void Start() {
        if(weaponB != null) {
            AddWeapon(weaponB);
            GameObject.Find("/Canvas/ScorePanel/B/" + weaponB.name).SetActive(true);
        }
    }
    

    //======================================================================
    // Rupees           
    //======================================================================
    public void AddRupees(int num_rupees) {
        // Clamps on the sum, so 250 rupees plus 10 gives 255 rather than 260, and a sum of exactly
        // 255 also lands on the cap.
        if (CheckForMax(rupee_count + num_rupees)) {
            rupee_count = MAX_INVENTORY_ITEM;
        } else {
            rupee_count += num_rupees;
        }
    }

    /// <summary>
    /// The count may go negative first and is then raised back, so taking 5 from 3 leaves 0; keys
    /// and bombs work the same way.
    /// </summary>
    public void SubtractRupees(int num_rupees) {
        rupee_count -= num_rupees;
        if (rupee_count <= 0) {
            rupee_count = 0;
        }
    }

    public int GetRupees() {
        return rupee_count;
    }



    //======================================================================
    // Keys           
    //======================================================================
    public void AddKeys(int num_keys) {
        if (CheckForMax(key_count + num_keys)) {
            key_count = MAX_INVENTORY_ITEM;
        } else {
            key_count += num_keys;
        }
    }

    public void SubtractKeys(int num_keys) {
        key_count -= num_keys;
        if (key_count <= 0) {
            key_count = 0;
        }
    }

    public int GetKeys() {
        return key_count;
    }


    //======================================================================
    // Bombs           
    //======================================================================
    public void AddBombs(int num_bombs) {
        if (CheckForMax(bomb_count + num_bombs)) {
            bomb_count = MAX_INVENTORY_ITEM;
        } else {
            bomb_count += num_bombs;
        }
    }

    public void SubtractBombs(int num_bombs) {
        bomb_count -= num_bombs;
        if (bomb_count <= 0) {
            bomb_count = 0;
        }
    }

    public int GetBombs() {
        return bomb_count;
    }

    /// <summary>
    /// Saves the three counts before overwriting them with the cap, and adds the bomb as a sub
    /// weapon.
    /// </summary>
    public void MaxStats() {
        temp_rupee_count = rupee_count;
        temp_bomb_count = bomb_count;
        temp_key_count = key_count;

        rupee_count = MAX_INVENTORY_ITEM;
        bomb_count = MAX_INVENTORY_ITEM;
        key_count = MAX_INVENTORY_ITEM;
        AddWeapon(bomb);
    }

    public void RevertStats() {
        rupee_count = temp_rupee_count;
        bomb_count = temp_bomb_count;
        key_count = temp_key_count;

        // If the restored bomb count is 0, the bomb sub weapon is dropped and the B slot moves on
        // to the next entry, if any remain.
        if (bomb_count <= 0) {
            RemoveWeapon(bomb);
            CycleWeapon();
        }
    }

    //======================================================================
    // Weapons           
    //======================================================================

    //Maxes out possible carry limit
    private bool CheckForMax(int numResource) {
        return numResource >= MAX_INVENTORY_ITEM;
    }

    /// <summary>
    /// At most one branch runs per call, and a weapon already in the list is ignored. The first
    /// entry added to an empty list becomes weaponB and gets its icon shown. The bow branch accepts
    /// both "bow" and "bow_pickup" tags.
    /// </summary>
    public void AddWeapon(Weapon weapon) {
        
        //Add sub weapon
        if (!available_weapons.Contains(bow) && (weapon.tag == "bow" || weapon.tag == "bow_pickup")) {
            available_weapons.Add(bow);
            if (available_weapons.Count == 1) {
                weaponB = available_weapons[currWeapon];
                GameObject.Find("/Canvas/ScorePanel/B/" + weaponB.name).SetActive(true);
            }
        } else if (!available_weapons.Contains(bomb) && weapon.tag == "bomb") {
            available_weapons.Add(bomb);
            if (available_weapons.Count == 1) {
                weaponB = available_weapons[currWeapon];
                GameObject.Find("/Canvas/ScorePanel/B/" + weaponB.name).SetActive(true);
            }
        } else if (!available_weapons.Contains(boomerang) && weapon.tag == "boomerang") {
            available_weapons.Add(boomerang);
            if (available_weapons.Count == 1) {
                weaponB = available_weapons[currWeapon];
                GameObject.Find("/Canvas/ScorePanel/B/" + weaponB.name).SetActive(true);
            }
        }
    }

    public void RemoveWeapon(Weapon weapon) {
        if (available_weapons.Contains(weapon)) {
            available_weapons.Remove(weapon);
            // Once the list is empty, the index goes back to 0 so the next added weapon is entry
            // 0, and the current B icon is hidden.
            if (available_weapons.Count == 0) {
                currWeapon = 0;
                GameObject.Find("/Canvas/ScorePanel/B/" + weaponB.name).SetActive(false);
            }
        }
    }

    public void CycleWeapon() {
        if(available_weapons.Count == 0) {
            return;
        }
        GameObject.Find("/Canvas/ScorePanel/B/" + weaponB.name).SetActive(false);
        // Wraps the index, so with three entries an index of 2 becomes 0. The old icon is hidden
        // before weaponB changes.
        currWeapon = (currWeapon + 1)%available_weapons.Count;
        weaponB = available_weapons[currWeapon];
        GameObject.Find("/Canvas/ScorePanel/B/" + weaponB.name).SetActive(true);
    }
}
