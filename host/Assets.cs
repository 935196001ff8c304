/*
 * Builds the objects, clips, materials and textures the game's scripts expect to find, all as
 * placeholders with no art. Load first fills the static prefab and sound fields that Levels later
 * copies into scene scripts, then registers further entries with EngineHost under path keys for
 * the scripts to load. Each private helper creates an asset through Make.Asset, adds renderers,
 * colliders and script components, and points the script's fields at children it creates.
 * GameHost.Start calls Load once per process, behind its static flag, before any level is built.
 */
using UnityEngine;
using static Host.Make;

namespace Host
{
	// The project's assets: prefabs the levels' fields point at, and what the scripts load with Resources.Load.
	static class Assets
	{
		/// <summary>
		/// Null until Load runs; Levels.Ingame and the other level builders read these fields, so
		/// Load must come first.
		/// </summary>
		public static GameObject pfOthello, pfNextMove, pfLastMoved, pfLightFocus, pfBannedMove, pfCaptureEffect, pfDebug;
		public static GameObject pfChoilgi, pfRanker, pfRecord;
		public static Transform pfStar, pfStarBurst;
		/// <summary>
		/// sndWarn is made from the clip named "countdown", not "warn"; a separate "warn" clip is
		/// registered under Sound/ below.
		/// </summary>
		public static AudioClip sndMoved, sndLight, sndCapture, sndStart, sndTick, sndWarn;

		public static void Load()
		{
			sndMoved = Clip("moved");
			sndLight = Clip("light");
			sndCapture = Clip("capture");
			sndStart = Clip("start");
			sndTick = Clip("tick");
			sndWarn = Clip("countdown");

			pfOthello = Othello();
			pfNextMove = Mark("pfNextMove");
			pfLastMoved = Mark("pfLastMoved");
			pfLightFocus = Mark("pfLightFocus");
			pfBannedMove = Mark("pfBannedMove");
			pfCaptureEffect = Mark("pfCaptureEffect");
			// The capture effect carries a ParticleSystem on top of the flat mark renderer.
			pfCaptureEffect.AddComponent<ParticleSystem>();
			pfDebug = Asset("pfDebug");
			// The debug marker gets a csMsText and a child named "sft" holding the SysFontText, so
			// it can show text.
			Text(pfDebug);
			pfChoilgi = Mark("pfChoilgi");

			// Both star prefabs are kept as Transforms because csPlayerBoard's pfStar and
			// pfStarBurst fields take that type (see Levels.MainMenu).
			pfStar = Mark("pfStar").transform;
			GameObject burst = Asset("pfStarBurst");
			Text(burst);
			pfStarBurst = burst.transform;

			// Ranker returns the csRanker, and the prefab field keeps its GameObject;
			// Levels.Ranking also calls Ranker on a scene object for the player's own row.
			pfRanker = Ranker(Asset("pfRanker", UI)).gameObject;
			pfRecord = Record();

			// Each clip is registered under "Sound/" plus its name, so the key and the clip name
			// match.
			foreach (string s in new[] { "Button", "ButtonFail", "warn", "incomming" })
				EngineHost.RegisterResource("Sound/" + s, Clip(s));
			// The spot-sound prefab gets its AudioSource before csSimpleSpotSound is added.
			GameObject spot = Asset("pfSpotSound");
			spot.AddComponent<AudioSource>();
			spot.AddComponent<csSimpleSpotSound>();
			EngineHost.RegisterResource("Sound/pfSpotSound", spot);

			// GameHost.Show reports any active csSimpleText that has a txt as an "alarm" line, and
			// skips other texts beneath it.
			GameObject simple = Asset("pfSimpleText", UI);
			csSimpleText st = simple.AddComponent<csSimpleText>();
			st.txt = MsText("txt", simple.transform, 0, 0);
			EngineHost.RegisterResource("UI/pfSimpleText", simple);

			EngineHost.RegisterResource("UI/pfMCDialog_MsgLog", MsgLog());

			EngineHost.RegisterResource("Achieve/city", City("city", true));
			EngineHost.RegisterResource("Achieve/city_empty", City("city_empty", false));
			EngineHost.RegisterResource("Achieve/Star", Mark("Star"));
			EngineHost.RegisterResource("Achieve/Star 1", Mark("Star 1"));
			// Twenty materials, c1 through c20 inclusive, each registered under a key that ends in
			// its own name.
			for (int i = 1; i <= 20; i++)
				EngineHost.RegisterResource("Achieve/imgCity/Materials/c" + i, Mat("c" + i));
			// Each flag is a blank 4 x 4 texture named by its code.
			foreach (string n in new[] { "kr", "us", "jp", "de", "tw", "cn", "es", "pt", "ru", "id" })
				EngineHost.RegisterResource("imgNations/" + n, new Texture2D(4, 4) { name = n });
		}

		/// <summary>
		/// A mark is a flat 0.8 x 0.05 x 0.8 box.
		/// </summary>
		static GameObject Mark(string name)
		{
			GameObject go = Asset(name);
			Rend(go, 0.8f, 0.05f, 0.8f);
			return go;
		}

		/// <summary>
		/// Works like Make.MsText, but on an existing object and without setting strText.
		/// </summary>
		static csMsText Text(GameObject root)
		{
			GameObject font = Obj("sft", root.transform);
			csMsText t = root.AddComponent<csMsText>();
			t.sft = font.AddComponent<SysFontText>();
			t.idText = csText.Type.NONE;
			return t;
		}

		// The piece: a holder, and a child with csOthello and its flip clips.
		static GameObject Othello()
		{
			GameObject go = Asset("pfOthello");
			GameObject disc = Obj("disc", go.transform);
			Rend(disc, 0.8f, 0.15f, 0.8f);
			disc.AddComponent<AudioSource>();
			Animation ani = disc.AddComponent<Animation>();
			EngineHost.AddClip(ani, "Jumping Flip", 0.4f, "OnFliped");
			EngineHost.AddClip(ani, "dialogPopup", 0.3f);
			// The flip sound is a blank clip stored in csOthello's sndFlip.
			disc.AddComponent<csOthello>().sndFlip = Clip("flip");
			return go;
		}

		/// <summary>
		/// Builds a ranking row around the object's origin: the collider and Base are both 7 by
		/// 0.8, and the text slots run left to right from x -3.2 to 1.8.
		/// </summary>
		public static csRanker Ranker(GameObject go)
		{
			Transform t = go.transform;
			go.AddComponent<BoxCollider>().size = new Vector3(7, 0.8f, 0.1f);
			csRanker r = go.AddComponent<csRanker>();
			r.tBase = Part("Base", t, 0, 0, 7, 0.8f);
			r.matFocus = Mat("focus");
			r.matUnFocus = Mat("unfocus");
			r.tRank = TMesh("Rank", t, -3.2f, 0.15f).transform;
			r.tLSR = TMesh("LSR", t, -3.2f, -0.2f).transform;
			r.tLoc = Part("Flag", t, -2.5f, 0);
			r.tName = TMesh("Name", t, -1.8f, 0).transform;
			r.tRP = TMesh("RP", t, 0.2f, 0).transform;
			r.tVictory = TMesh("Victory", t, 1.0f, 0).transform;
			r.tRecord = TMesh("Record", t, 1.8f, 0).transform;
			GameObject pop = Obj("Popup", t, 0, 0);
			r.popup = pop.AddComponent<csSimplePopup>();
			Button<csButton>("ShowRecords", pop.transform, 3.0f, 0, r, 0, 0.8f, 0.5f, -0.3f);
			// The popup is made inactive only after its button exists, so GameHost's Find, Click
			// and Show skip that button until something activates the popup.
			pop.SetActive(false);
			return r;
		}

		/// <summary>
		/// The row's origin is its left edge: the collider, centred at x 3.5 with width 7, spans x
		/// 0 to 7 at y -0.2.
		/// </summary>
		static GameObject Record()
		{
			GameObject go = Asset("pfRecord", UI);
			Transform t = go.transform;
			BoxCollider bc = go.AddComponent<BoxCollider>();
			bc.center = new Vector3(3.5f, -0.2f, 0);
			bc.size = new Vector3(7, 0.36f, 0.1f);
			csRecord r = go.AddComponent<csRecord>();
			r.tBase = Part("Base", t, 3.5f, -0.2f, 7, 0.38f);
			r.matFocus = Mat("focus");
			r.matUnFocus = Mat("unfocus");
			r.tDate = TMesh("Date", t, 0.2f, -0.2f).transform;
			r.tSide = TMesh("Side", t, 1.8f, -0.2f).transform;
			r.tResult = TMesh("Result", t, 2.5f, -0.2f).transform;
			r.tVSResult = TMesh("VSResult", t, 3.8f, -0.2f).transform;
			r.tName = TMesh("Name", t, 4.8f, -0.2f).transform;
			r.tLoc = Part("Flag", t, 6.6f, -0.2f, 0.3f, 0.2f);
			return go;
		}

		// The chat log panel: its top strip with the minimise button stays on screen when lowered, below the board.
		static GameObject MsgLog()
		{
			GameObject go = Asset("pfMCDialog_MsgLog", UI);
			Transform t = go.transform;
			// The whole dialog is built at half scale, so its child offsets appear half as large
			// on screen.
			t.localScale = new Vector3(0.5f, 0.5f, 0.5f);
			csMsgLogDialog d = go.AddComponent<csMsgLogDialog>();
			d.skin = new GUISkin();
			d.msTitle = MsText("Title", t, 0, 3.2f);
			d.msFrom = MsText("From", t, -2, 2.6f);
			d.msMsg = MsText("Message", t, 0, 1.6f);
			d.tIcon = Part("Icon", t, -3, 2.6f, 0.6f, 0.6f);
			d.inputBox = Part("InputBox", t, 0, -2, 6, 0.8f);
			GameObject flash = Obj("Incoming", t, 3, 3.2f);
			Rend(flash, 0.4f, 0.4f, 0.02f);
			d.incomming = new[] { flash.AddComponent<csSimpleColorLerp>() };
			// The minimise button sits under MinMotion, whose csSimpleMotion becomes the dialog's
			// buttonMotion.
			GameObject moving = Obj("MinMotion", t, 0, 0);
			d.buttonMotion = moving.AddComponent<csSimpleMotion>();
			// Button ids: 0 minimise, 1 back, 2 forward, 3 send.
			Button<csButton>("MsgMin", moving.transform, 5, 3.2f, d, 0, 2, 0.6f, -0.5f);
			Button<csButton>("MsgBack", t, -2.5f, -3.2f, d, 1, 1.6f, 0.6f, -0.5f);
			Button<csButton>("MsgSend", t, 0, -3.2f, d, 3, 1.6f, 0.6f, -0.5f);
			Button<csButton>("MsgForward", t, 2.5f, -3.2f, d, 2, 1.6f, 0.6f, -0.5f);
			return go;
		}

		/// <summary>
		/// Only an opened city gets the Image part; otherwise imgCity stays unset.
		/// </summary>
		static GameObject City(string name, bool opened)
		{
			GameObject go = Asset(name, UI);
			Transform t = go.transform;
			go.AddComponent<AudioSource>().clip = Clip("cityopen");
			EngineHost.AddClip(go.AddComponent<Animation>(), "cityopen", 1.0f);
			Part("Back", t, 0, 0, 2, 1.4f);
			Obj("Star", t, -0.8f, 0.5f, -0.01f);
			csCity c = go.AddComponent<csCity>();
			c.txtTitle = TMesh("Title", t, 0, 0.5f, "", true).transform;
			c.txtInfo = TMesh("Info", t, 0, -0.3f, "", true).transform;
			if (opened)
				c.imgCity = Part("Image", t, 0, 0.1f, 1.6f, 0.6f);
			return go;
		}
	}
}
