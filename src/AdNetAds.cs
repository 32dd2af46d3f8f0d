/*
 * Shows a cross-promotion banner fetched from a web service and cached between sessions. Start
 * builds the per-game app key and calls LoadAd. LoadAd's coroutine either downloads fresh ad XML
 * and its image, or rebuilds both from a saved image file and PlayerPrefs. It sets adLoaded only
 * once both are in place. OnGUI then draws a scrolling strip of that image, fades it toward the
 * target set by ToggleVisibility, and lays an invisible button over it that logs the click and
 * opens the ad's url.
 */
using UnityEngine;
using System.Collections;
using System;
using System.IO;
using System.Xml;
using Mivalix;

public class AdNetAds : MonoBehaviour {

	public enum AdPositions{
		TOP, BOTTOM, CENTER
	}

	public string appName;
	public AdPositions adPosition;
	public bool visible = true;
	public int adTimeoutInMinutes = 20;

	private string servicePath = "http://crosspromo.example/";
	private string platform = string.Empty;
	private bool adLoaded = false;
	private float timer = 0;
	private float alpha = 0;
	private float toAlpha = 1f;
	private Texture2D adTexture;
	private XmlDocument adData;
	private float pos = 0;

	private GUIStyle cleanStyle = new GUIStyle();

	void Start(){
			platform = "android";	
	
		    appName = appName+"_" + Constants.game.ToString();
			LoadAd();	
		
	}


	public void LoadAd(){
		StartCoroutine( LoadIconAd() );
	}


	/// <summary>
	/// Only sets the fade target, and OnGUI eases alpha toward it; the visible field, which this
	/// leaves alone, still gates drawing.
	/// </summary>
	public void ToggleVisibility(bool visible){
		toAlpha = visible? 1 : 0;

	}

	void OnGUI(){
		if (visible && adLoaded){
			// OnGUI runs once per GUI event; time moves on in the Repaint pass alone.
			float deltaTime = Event.current.type == EventType.Repaint ? Time.deltaTime : 0;
			timer += deltaTime;
			// Steps by a quarter every 4 seconds: at timer 9, (int)(9/4) = 2 gives 0.5, and pos
			// eases toward that, so the strip slides rather than jumps.
			float timer_mod = (int) (timer / 4) / 4f;
			pos = Mathf.Lerp(pos, timer_mod, deltaTime*8);
			GUI.depth = 10;
			// On a 1080 px tall screen the banner is 254 by 1016, and the TOP and BOTTOM insets
			// are 254/8 = 31 px.
			int height = (int)(Screen.height / 4.25f);
			int width = height * 4;
			int offset = 0;
			switch (adPosition){
				case AdPositions.TOP:
					offset = (int)(height/8f);
					break;
				case AdPositions.CENTER:
					offset = (Screen.height - height) / 2;
					break;
				case AdPositions.BOTTOM:
					offset = Screen.height - height - (int)(height/8f);
					break;
			}
			alpha = Mathf.Lerp(alpha, toAlpha, deltaTime*4);

			if (alpha > 0.01f){
				GUI.color = new Color(1, 1, 1, alpha);
				// The source rect is full width by a quarter of the height, offset by -pos; once
				// pos passes 0.75 the v coordinate goes negative and Repeat wrap mode cycles it
				// back over the image.
				GUI.DrawTextureWithTexCoords(new Rect((Screen.width- width) / 2, offset + (1-alpha)*height, width, height), adTexture, new Rect(0, (150f/200f) - pos, 1f, (50f/200f)));
				GUI.color = Color.white;
				GUI.depth = 9;
				if (GUI.Button(new Rect((Screen.width - width) / 2, offset, width, height), string.Empty, cleanStyle)){
					StartCoroutine( LogClick( adData.DocumentElement.SelectSingleNode("adid").InnerText ) );
					Application.OpenURL( adData.DocumentElement.SelectSingleNode("url").InnerText );
				}
			}

		}
	}

	IEnumerator LogClick(string adid){
		WWW www = new WWW( this.servicePath + "?app=" + appName + "&platform=" + platform + "&method=log&adid=" + adid);
		yield return www;
	}


	IEnumerator LoadIconAd(){
		// The key holds the DateTime ticks of the last fetch; with no key, the default "0" gives
		// year 1, so the first run always fetches.
		DateTime lastShown = new DateTime( System.Convert.ToInt64( PlayerPrefs.GetString( "AdNetAd_" + appName, "0" ) ) );
		DateTime currentTime = DateTime.Now;
		TimeSpan span = currentTime - lastShown;
		string fileName = Application.persistentDataPath + "/adnetad_" + appName + ".dat";

		// A missing cached image allows a retry after 2 minutes instead of the full timeout.
		if (span.TotalMinutes >= adTimeoutInMinutes || (span.TotalMinutes >= 2 && !File.Exists( fileName ) ) ){
			// The stamp is written before the request, so failed fetches still count toward the
			// wait, and the old cache is cleared so stale XML never pairs with a new image.
			PlayerPrefs.SetString("AdNetAd_" + appName, currentTime.Ticks.ToString() );
			PlayerPrefs.DeleteKey( "AdNetAdData_" + appName );
			if (File.Exists( fileName ) )
				File.Delete( fileName );
			WWW www = new WWW( this.servicePath + "?app=" + appName + "&platform=" + platform + "&method=getad");
			yield return www;
			if (www.error == null){
				string data = www.text;
				adData = new XmlDocument();
				bool isOk = false;
				try {
					adData.LoadXml( data );
					isOk = true;
				}
				catch{}

				if (isOk){
					www.Dispose();
					string assetUrl = adData.DocumentElement.SelectSingleNode("asset").InnerText;
					www = new WWW( assetUrl );
					yield return www;

					// Any exception while decoding or saving is swallowed and leaves adLoaded
					// false.
					if (www.error == null){
						try {
							Texture2D tex = new Texture2D(1024, 1024, TextureFormat.RGB24, false);
							tex.wrapMode = TextureWrapMode.Repeat;
							byte[] bytes = www.bytes;
							tex.LoadImage( bytes );
							tex.Apply();
							adTexture = tex;
							tex = null;
							File.WriteAllBytes( fileName, bytes );
							bytes = null;
							PlayerPrefs.SetString("AdNetAdData_" + appName, data );
							adLoaded = true;
                        }
						catch{}
					}
				}
			}
			www.Dispose();
		}
		else if (File.Exists( fileName ) ) {
			try {
				byte[] bytes = File.ReadAllBytes( fileName );
				if (bytes != null){
					Texture2D tex = new Texture2D(1024, 1024, TextureFormat.RGB24, false);
					tex.wrapMode = TextureWrapMode.Repeat;
					tex.LoadImage( bytes );
					tex.Apply();
					adTexture = tex;
					tex = null;
					string data = PlayerPrefs.GetString("AdNetAdData_" + appName, string.Empty);
					adData = new XmlDocument();
					adData.LoadXml( data );
					adLoaded = true;
				}
			}
			catch {}
		}

	}

	void OnDestroy(){
		adTexture = null;
	}
}
