/*
 * Serializable bundle of audio clips for command sounds, plus a layer mask whose default value 1
 * selects only layer 0.
 */
using UnityEngine;
using System;

[Serializable]
public class Commands
{
    public AudioClip[] numberedSound ;
    public AudioClip moveToSound ;
    public AudioClip thereSound ;
    public AudioClip returnSound ;
    public AudioClip ceaseFireSound ;
    public AudioClip fireAtWillSound ;
    public AudioClip dismissSound ;
    public LayerMask navmeshMask = (1) ;
}
