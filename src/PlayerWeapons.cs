/*
 * Handles weapon-selection input for the player: reload, primary/secondary switching, and
 * next/previous cycling by scroll wheel, buttons, joystick axes or the NextWeapon and
 * PreviousWeapon messages. Number keys pick child slots directly. Selection works through
 * messages: children receive SwitchWeapon or SwitchCurrentWeapon, and HideWeapons is then
 * broadcast. Start finds the Player among the root's children, and Update does nothing while the
 * pause menu hides the GUI.
 */
using UnityEngine;
using System;


[Serializable]
[AddComponentMenu("Shooter Engine/Player/Player Weapons")]
public class PlayerWeapons : MonoBehaviour
{
    private Player player ;
    /// <summary>
    /// These latch the joystick axes, so a held stick fires once; each latch clears only when its
    /// axis reads exactly 0.
    /// </summary>
    private bool joystickAxe5 ;
    private bool joystickAxe6 ;
    private bool weaponShown ;
    /// <summary>
    /// NextWeapon and PreviousWeapon set these only while the weapon GUI is shown, and the next
    /// Update consumes them.
    /// </summary>
    private bool nextWeapon ;
    private bool previousWeapon ;
    public virtual void Start ()
    {
        player = (Player)transform.root.GetComponentInChildren(typeof(Player));
        SelectCurrentWeapon(player.currentWeapon);
    }
    
    public virtual void Update ()
    {
        if (LevelStatus.pauseMenu.hideGUI)
        {
            return;
        }
        // Joystick, NextItem and PreviousItem input and message-driven cycling need the weapon GUI
        // to be active; the scroll wheel only needs scrollSelectsWeapons.
        weaponShown = player.playerGUI.weaponGUI != null && player.playerGUI.weaponGUI.gameObject.activeSelf;
        if (Input.GetButtonDown("Reload"))
        {
            BroadcastMessage("Reload", SendMessageOptions.DontRequireReceiver);
        }
        if (Input.GetButtonDown("SwitchWeapon") || weaponShown && !joystickAxe6 && Input.GetAxis("JoystickAxe6") > 0.5f)
        {
            joystickAxe6 = true;
            BroadcastMessage("PrimarySecondary", SendMessageOptions.DontRequireReceiver);
        }
        else if (joystickAxe6 && Input.GetAxis("JoystickAxe6") == 0)
        {
            joystickAxe6 = false;
        }
        if ((GameStatus.scrollSelectsWeapons && Input.GetAxis("Mouse ScrollWheel") < 0) || (weaponShown && (!joystickAxe5 && Input.GetAxis("JoystickAxe5") > 0.5f || (Input.GetButtonDown("NextItem") || nextWeapon))))
        {
            joystickAxe5 = true;
            nextWeapon = true;
            {
                int start = player.currentWeapon;
                int count = player.weapons.Length;
                // Scans upward from the current index. The first owned weapon not counted as the
                // same as the current one becomes current, mapped to its primary, and clearing
                // nextWeapon skips the rest of the scan. With current 2 and weapons 2 and 5 owned,
                // 5 is chosen. There is no wrap-around past the last index.
                for (int i = start; i < count; ++i)
                {
                    if (nextWeapon && player.weapons [i].hasWeapon && !player.IsSameWeapon(i,player.currentWeapon))
                    {
                        player.currentWeapon = player.FindPrimary(i);
                        SelectCurrentWeapon(player.currentWeapon);
                        nextWeapon = false;
                    }
                }
            }
            // Cleared even when nothing qualified, so a message request is not retried on the next
            // frame.
            nextWeapon = false;
        }
        else if ((GameStatus.scrollSelectsWeapons && Input.GetAxis("Mouse ScrollWheel") > 0) || (weaponShown && (!joystickAxe5 && Input.GetAxis("JoystickAxe5") < -0.5f || (Input.GetButtonDown("PreviousItem") || previousWeapon))))
        {
            joystickAxe5 = true;
            previousWeapon = true;
            {
                int start = player.currentWeapon;
                // The same scan runs downward to index 0, also without wrap-around.
                for (int i = start; i >= 0; --i)
                {
                    if (previousWeapon && player.weapons [i].hasWeapon && !player.IsSameWeapon(i,player.currentWeapon))
                    {
                        player.currentWeapon = player.FindPrimary(i);
                        SelectCurrentWeapon(player.currentWeapon);
                        previousWeapon = false;
                    }
                }
            }
            previousWeapon = false;
        }
        else if (joystickAxe5 && Input.GetAxis("JoystickAxe5") == 0)
        {
            joystickAxe5 = false;
        }
        // The ` key and 1–9 select child slots 0–9, and 0 selects slot 10. The 0 key also toggles
        // FramesPerSecond's display.
        if (Input.GetKeyDown("`"))
        {
            SelectWeapon(0);
        }
        if (Input.GetKeyDown("1"))
        {
            SelectWeapon(1);
        }
        if (Input.GetKeyDown("2"))
        {
            SelectWeapon(2);
        }
        if (Input.GetKeyDown("3"))
        {
            SelectWeapon(3);
        }
        if (Input.GetKeyDown("4"))
        {
            SelectWeapon(4);
        }
        if (Input.GetKeyDown("5"))
        {
            SelectWeapon(5);
        }
        if (Input.GetKeyDown("6"))
        {
            SelectWeapon(6);
        }
        if (Input.GetKeyDown("7"))
        {
            SelectWeapon(7);
        }
        if (Input.GetKeyDown("8"))
        {
            SelectWeapon(8);
        }
        if (Input.GetKeyDown("9"))
        {
            SelectWeapon(9);
        }
        if (Input.GetKeyDown("0"))
        {
            SelectWeapon(10);
        }
    }
    
    public virtual void SelectWeapon (int index )
    {
        // An index past the last child is ignored, but HideWeapons is still broadcast.
        if (index < transform.childCount)
        {
            transform.GetChild(index).SendMessage("SwitchWeapon");
        }
        BroadcastMessage("HideWeapons");
    }
    
    public virtual void SelectCurrentWeapon (int weapon )
    {
        // Each SwitchWeapons child whose primary or secondary index equals the weapon receives
        // SwitchCurrentWeapon.
        SwitchWeapons[] weapons = GetComponentsInChildren<SwitchWeapons >();
        {
            for (int i = 0; i < weapons.Length; ++i)
            {
                if (weapons [i].primaryIndex == weapon || weapons [i].secondaryIndex == weapon)
                {
                    weapons [i].transform.SendMessage("SwitchCurrentWeapon");
                }
            }
        }
        BroadcastMessage("HideWeapons");
    }
    
    public virtual void NextWeapon ()
    {
        if (weaponShown)
        {
            nextWeapon = true;
        }
    }
    
    public virtual void PreviousWeapon ()
    {
        if (weaponShown)
        {
            previousWeapon = true;
        }
    }
    
    /// <summary>
    /// Disables every renderer under active children except those named laserSight; HideOptics
    /// turns the same renderers back on.
    /// </summary>
    public virtual void ShowOptics ()
    {
        Renderer[] renderers = gameObject.GetComponentsInChildren<Renderer >();
        {
            for (int i = 0; i < renderers.Length; ++i)
            {
                if (renderers [i].name != "laserSight")
                {
                    renderers [i].enabled = false;
                }
            }
        }
    }
    
    public virtual void HideOptics ()
    {
        Renderer[] renderers = gameObject.GetComponentsInChildren<Renderer >();
        {
            for (int i = 0; i < renderers.Length; ++i)
            {
                if (renderers [i].name != "laserSight")
                {
                    renderers [i].enabled = true;
                }
            }
        }
    }
}
