/*
 * Runs a day-night cycle from a time of day between 0 and 1 that Update advances each frame. The
 * time turns the sun and moon lights and picks ambient, fog, sun and cloud colors by sampling
 * gradient textures. SetTime jumps to a given time and then re-syncs the night lights, the sounds
 * and each BaseSeige entry. Awake has to run before SetTime or Update, because it caches the
 * renderers and lights they use.
 */
using UnityEngine;

[System.Serializable]
public class MobileSkySystem : MonoBehaviour {
	/// <summary>
	/// Multiplies this object's scale in Awake and also sets each billboard's distance from the sky
	/// center to 0.9 times this value.
	/// </summary>
	public float scaleFactor = 1000.0f;
	public float dayInterval = 1800.0f; //Complete day in seconds
	public float time = 0.4f; //current time - day starts at morning
	public bool setRandomTimeOnStart;
	public float randomTimeMin;
	public float randomTimeMax = 1.0f;
	public Texture2D customAmbientLight;
	public float ambientMult = 1.0f;
	public Texture2D customFogColor;
	public Texture2D customCloudsTint;
	public float cloudsMult = 1.0f;
	public float changeCloudsMinAlpha = 0.0001f;
	public Texture2D[] clouds;
	public Transform cloudsMesh;	
	public float cloudsSpeed = 0.333f;
	public Transform clearSkyMesh;
	public float clearSkyMult = 1.0f;
	public Texture2D sunColorGradient;
	public Transform sunBillboard;
	public Transform sunDirectLight;
	public Vector3 sunStartAngles = new Vector3(-90.0f, 270.0f, 0);
	public Transform moonBillboard;
	public Transform moonDirectLight;
	public Vector3 moonStartAngles = new Vector3(90.0f, 0, 0);
	public bool affectTerrain;
	public float baseFlashlight = 0.25f;
	public GameObject nightLightsRoot;
	public float nightStart = 0.8f;
	public float nightEnd = 0.22f;
	public bool caves;
	public Color cavesAmbientColor;
	public Color cavesFogColor;
	public float lightmapGain = 1.0f;
	public float lightmapKnee = 0.5f;
	public float lightmapCompress = 0.33f;
	[HideInInspector]
	public DayNightSounds soundsScript; 
	[HideInInspector]
	public Color currentAmbientLight;
	[HideInInspector]
	public Color currentFogColor;
	[HideInInspector]
	public int day = 1;
	[HideInInspector]
	public bool switched;
	/// <summary>
	/// Day counter value of the last cloud texture change, which limits the change in Update to one
	/// per day.
	/// </summary>
	private int cloudsChangedDay;
	private Renderer sr;
	private Renderer cr;
	private Light sunLight;
	private Light moonLight;
	private Color initialSkyColor;
	public virtual void Awake () {
		soundsScript = FindObjectOfType(typeof(DayNightSounds)) as DayNightSounds;
		if (setRandomTimeOnStart) { time = Random.Range(randomTimeMin, randomTimeMax); }
		sr = clearSkyMesh.GetComponent<Renderer>();
		cr = cloudsMesh.GetComponent<Renderer>();
		sunLight = sunDirectLight.GetComponent<Light>();
		moonLight = moonDirectLight.GetComponent<Light>();
		initialSkyColor = sr.material.GetColor("_Color");
		cr.material.SetTexture("_MainTex", clouds[Random.Range(0, clouds.Length)]);
		transform.localScale = transform.localScale * scaleFactor;
		sunDirectLight.position = clearSkyMesh.position;
		moonDirectLight.position = clearSkyMesh.position;
		SetTime(time);
		sunBillboard.position = clearSkyMesh.position;
		moonBillboard.position = clearSkyMesh.position;
		sunBillboard.rotation = sunDirectLight.rotation;
		moonBillboard.rotation = moonDirectLight.rotation;
		// Each billboard takes its light's rotation and is then moved back along its local forward
		// axis, so it sits on the side the light shines from and follows the light as Update turns
		// it.
		sunBillboard.parent = sunDirectLight;
		moonBillboard.parent = moonDirectLight;
		sunBillboard.Translate(-Vector3.forward * scaleFactor * 0.9f);
		moonBillboard.Translate(-Vector3.forward * scaleFactor * 0.9f);
	}
	public virtual void Update () {
		// With dayInterval 1800, a full cycle from 0 to 1 takes 1800 seconds of play.
		time += Time.deltaTime/dayInterval;
		if (time > 1.0f) {
			time = 0;
			day += 1;
		}
		// Each cycle turns both lights 360 degrees around x. With the default start angles, time
		// 0.25 gives the sun an x of 0, and the moon stays 180 degrees away.
		sunDirectLight.localEulerAngles = new Vector3(sunStartAngles.x + time * 360, sunStartAngles.y, sunStartAngles.z);
		moonDirectLight.localEulerAngles = new Vector3(moonStartAngles.x + time * 360, moonStartAngles.y, moonStartAngles.z);
		cloudsMesh.Rotate(0, cloudsSpeed * Time.deltaTime, 0);
		// Every gradient is read at u = time along its middle row, so its left edge is time 0 and
		// its right edge is time 1.
		Color sunColor = sunColorGradient.GetPixelBilinear(time, 0.5f);
		if (!caves) {
			currentAmbientLight = customAmbientLight.GetPixelBilinear(time, 0.5f) * ambientMult;
		} else {
			currentAmbientLight = cavesAmbientColor;
		}
		RenderSettings.ambientLight = currentAmbientLight;
		if (!caves) {
			currentFogColor = customFogColor.GetPixelBilinear(time, 0.5f) * currentAmbientLight.grayscale * clearSkyMult;
		} else {
			currentFogColor = cavesFogColor;
		}
		if (LevelStatus.underwaterScript != null && LevelStatus.underwaterScript.belowWater) {
			RenderSettings.fogColor = currentAmbientLight * LevelStatus.underwaterScript.uColor;
		} else {
			RenderSettings.fogColor = currentFogColor;
		}
		Color cloudsTintColor = customCloudsTint.GetPixelBilinear(time, 0.5f);
		Color finalCloudsTint = cloudsTintColor * cloudsMult;
		// The alpha keeps the raw gradient value, so cloudsMult only scales the color and the
		// alpha test below does not depend on it.
		finalCloudsTint.a = cloudsTintColor.a;
		cr.material.SetColor("_TintColor", finalCloudsTint);
		Color skySkiesColor = initialSkyColor * currentAmbientLight.grayscale * clearSkyMult;
		skySkiesColor.a = 1.0f;
		sr.material.SetColor("_Color", skySkiesColor);
		// Waits for a new day and for the tint alpha to drop to changeCloudsMinAlpha, so the
		// texture changes while the clouds are almost invisible.
		if (cloudsChangedDay < day) {
			if (finalCloudsTint.a <= changeCloudsMinAlpha) {
				cr.material.SetTexture("_MainTex", clouds[Random.Range(0, clouds.Length)]);
				cloudsChangedDay = day;
			}
		}
		sunLight.color = sunColor;
		// A light is on only while its billboard is above the sky mesh center.
		sunLight.enabled = !caves && GameStatus.enableLights && sunBillboard.position.y > clearSkyMesh.position.y;
		moonLight.enabled = !caves && (LevelStatus.player == null || !LevelStatus.player.flashlight || QualitySettings.GetQualityLevel() > 4) && GameStatus.enableLights && moonBillboard.position.y > clearSkyMesh.position.y;
		if (affectTerrain && Terrain.activeTerrain) {
			Terrain.activeTerrain.terrainData.wavingGrassTint = currentAmbientLight;
		}
		if (nightLightsRoot != null) { CheckNightLights(); }
	}
	public virtual void SetTime(float newTime) {
		// A time earlier than the current one counts as the next day. For example, going from 0.9
		// to 0.3 adds a day, swaps the clouds and marks that day as changed.
		if (newTime < time) {
			day += 1;
			cr.material.SetTexture("_MainTex", clouds[Random.Range(0, clouds.Length)]);
			cloudsChangedDay = day;
		}
		time = newTime;
		if (nightLightsRoot != null) {
			// Sets switched to the opposite of the state the time needs, so CheckNightLights
			// always applies it: lights off by day, on at night.
			switched = time >= nightEnd && time <= nightStart;
			CheckNightLights();
		}
		if (soundsScript != null) {
			soundsScript.SetupSounds();
		}
		if (LevelStatus.baseSeige.Count > 0) {
			foreach (BaseSeige bs in LevelStatus.baseSeige) {
				bs.time = -1;
				bs.SetTime();
			}
		}
	}
	public virtual string GetTime(float anyTime, bool showSeconds) {
		// A negative argument means the current time. For example, 0.4 is 34560 seconds and gives
		// "09:36", or "09:36:00" with seconds.
		if (anyTime < 0) { anyTime = time; }
		float s = anyTime * 86400;
		float h = Mathf.Floor(s/3600);
		float m = Mathf.Floor(s%3600/60);
		float se = Mathf.Floor(s%3600%60);
		return (h >= 10 ? h.ToString() + ":" : "0" + h.ToString() + ":") + (m >= 10 ? m.ToString() : "0" + m.ToString()) + (showSeconds ? ":" + (se >= 10 ? se.ToString() : "0" + se.ToString()) : "");
	}
	public virtual void CheckNightLights() {
		// Day lasts from nightEnd to nightStart inclusive, and switched records whether the lights
		// are on. SetActive is called only when that state has to change.
		if (switched && time >= nightEnd && time <= nightStart) {
			nightLightsRoot.SetActive(false);
			switched = false;
		} else {
			if (!switched && (time < nightEnd || time > nightStart)) {
				nightLightsRoot.SetActive(true);
				switched = true;
			}
		}
	}
}
