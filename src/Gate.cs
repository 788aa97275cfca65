using UnityEngine;

/// <summary>
/// These are serialized gate settings. gateAnim and gateUsed are runtime only, so gateUsed is false
/// again after every load.
/// </summary>
[System.Serializable]
public class Gate
{
	public GateType gateType = GateType.GateOff;
	public GameObject gateObject;//Что будет открыто
	public Transform gateCamera;//разово проиграть камеру
	public AudioClip gateSound;//звук
	public string gateText = "Gate Opened";//текст выдаваемый в случае gateOn
	public float gateTime = 2f;//время для других(миссия не пройдена, выдается текст, после истечения выполняется действие)
	
	[System.NonSerialized]
	public Animation gateAnim;
	[System.NonSerialized]
	public bool gateUsed = false;
}
