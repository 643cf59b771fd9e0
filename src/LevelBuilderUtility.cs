/*
 * Turns each level element of the levels config into a LevelDescription. It fills the description
 * from the element's attributes, its optional info child, and its upsell and stage children, with
 * a fixed default for anything left out. Lookups parse the whole file again on each call, so every
 * caller gets new description objects it may change without touching anyone else's. Beside that,
 * the level builder gets helpers for decoration bounds, mesh optimizing and destroying objects in
 * and out of play mode.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

/// <summary>
/// Reads the mission list from levels_descr.xml, one "level" element per mission, and helps the
/// level builder: bounds of the decorations, mesh cleanup and destroying design-time components.
/// </summary>
public class LevelBuilderUtility
{
	public const string LEVELS_DESCR_PATH = "Assets/Configs/XML/levels_descr.xml";

	/// <summary>
	/// Place of a mission in a campaign tree: the campaign number and a comma-separated path such
	/// as "3" or "3,+".
	/// </summary>
	public class TreePositionInfo
	{
		/// <summary>
		/// Defaults to 1 when the info element gives a position but no campaign attribute.
		/// </summary>
		public int CampaignNumber;
		public string Position;
	}

	public class LevelStartInfo
	{
		public string CutscenePrefab = string.Empty;
	}

	/// <summary>
	/// Per-stage settings, in the order of the stages in the scene.
	/// </summary>
	public class StageInfo
	{
		public string Hivemind;
		public string TankID;
		public string AckackDescrID;
		public string HumanEnemyTier;
		public string Squad;
		public SpawnerDifficulty SpawnersDifficulty;
	}

	public class GamePlayDescription
	{
		public EGamePlayType type;
		public bool ackackMode;
		public ETankTutorial tankTutorial;
	}

	public class UpsellInfo
	{
		public string ItemID;
		public int Discount;
		public int NewPrice;
		public string TitleText;
		public bool VictoryDeath;
	}

	/// <summary>
	/// Filled from the level's optional info child. Without that child, every field keeps its type
	/// default except UpsellsInfo, which still gathers the level's upsell children.
	/// </summary>
	public class LevelInfo
	{
		public string TitleName;
		public string TitleDateTime;
		public TreePositionInfo TreePosition;
		public float XPSCPerStar;
		public SecondStar SndStar;
		public string ValueForSndStar;
		public float MaxTimeForThirdStar;
		public int MinGrenades;
		public int MinBazookas;
		public string IdTrialWeapon;
		public string IdTopSecretWeapon;
		public string IdRecommended;
		public string RewardWarCach;
		public bool ExploisionMission;
		public string MissionIconLocked;
		public string MissionIconNotPassed;
		public string MissionIconPassed;
		public List<UpsellInfo> UpsellsInfo = new List<UpsellInfo>();
	}

	public class LevelDescription
	{
		public string levelName;
		public string scenePath;
		public int kontagentMissionID;
		public bool isReference;
		public bool missionWithSpy;
		public bool endlessDoctor;
		public GamePlayDescription gamePlayDescription = new GamePlayDescription();
		public RecapLayout recapLayout;
		public CameraCollisionModeEnum cameraCollisionMode;
		public string musicTheme;
		public string ambientTheme;
		public string lightmapPreset;
		public string landmineID;
		public string completeCutsceneID;
		public string failCutsceneID;
		public LevelStartInfo levelStartInfo = new LevelStartInfo();
		public LevelInfo levelInfo = new LevelInfo();
		/// <summary>
		/// One entry per stage child, in document order; empty when the level has none.
		/// </summary>
		public List<StageInfo> stages = new List<StageInfo>();
	}

	/// <summary>
	/// Parses every level element under the levels root in document order; a file with no such
	/// elements gives an empty list, not null.
	/// </summary>
	public static List<LevelDescription> GetLevelDescriptions()
	{
		List<LevelDescription> result = new List<LevelDescription>();
		XmlDocument doc = Utils.LoadXMLConfig(LEVELS_DESCR_PATH);
		foreach (XmlNode node in doc.SelectNodes("levels/level"))
			result.Add(ParseLevel(node));
		return result;
	}

	/// <summary>
	/// Returns the first level whose name matches exactly and case-sensitively, or null when none
	/// does, since List.Find yields the default on no match.
	/// </summary>
	public static LevelDescription GetLevelDescriptionByName(string name)
	{
		return GetLevelDescriptions().Find(l => l.levelName == name);
	}

	static LevelDescription ParseLevel(XmlNode node)
	{
		LevelDescription d = new LevelDescription();
		// A level without a name attribute gets a null name, and its scene path is then null as
		// well, because the scene falls back to the name.
		d.levelName = XmlHelper.GetStringAttribute(node, "name", null);
		d.scenePath = XmlHelper.GetStringAttribute(node, "scene", d.levelName);
		d.kontagentMissionID = XmlHelper.GetIntAttribute(node, "kontagentId", 0);
		d.isReference = Flag(node, "reference");
		d.endlessDoctor = Flag(node, "endlessDoctor");
		// Enum attributes are parsed by name, ignoring case; a value that names no member makes
		// Enum.Parse throw, and the exception leaves GetLevelDescriptions with no list at all.
		d.gamePlayDescription.type = Enum(node, "gameplay", EGamePlayType.GAMEPLAY_NORMAL);
		d.gamePlayDescription.ackackMode = Flag(node, "ackack");
		d.gamePlayDescription.tankTutorial = Enum(node, "tankTutorial", ETankTutorial.NONE_TANK_TUTORIAL);
		d.recapLayout = Enum(node, "recapLayout", RecapLayout.Default);
		d.cameraCollisionMode = Enum(node, "cameraCollision", CameraCollisionModeEnum.BindingBased);
		d.musicTheme = XmlHelper.GetStringAttribute(node, "music", string.Empty);
		d.ambientTheme = XmlHelper.GetStringAttribute(node, "ambient", string.Empty);
		d.lightmapPreset = XmlHelper.GetStringAttribute(node, "lightmap", string.Empty);
		d.landmineID = XmlHelper.GetStringAttribute(node, "landmine", string.Empty);
		d.completeCutsceneID = XmlHelper.GetStringAttribute(node, "completeCutscene", string.Empty);
		d.failCutsceneID = XmlHelper.GetStringAttribute(node, "failCutscene", string.Empty);
		d.levelStartInfo.CutscenePrefab = XmlHelper.GetStringAttribute(node, "startCutscene", string.Empty);

		// Only the first info child is read; any later ones are ignored.
		XmlNode info = node.SelectSingleNode("info");
		if (info != null)
		{
			LevelInfo li = d.levelInfo;
			// Without a title, the mission shows its level name.
			li.TitleName = XmlHelper.GetStringAttribute(info, "title", d.levelName);
			li.TitleDateTime = XmlHelper.GetStringAttribute(info, "date", string.Empty);
			// TreePosition is created only when a position attribute exists; otherwise it stays
			// null, and code reading it must check for that.
			if (info.Attributes["position"] != null)
				li.TreePosition = new TreePositionInfo { CampaignNumber = XmlHelper.GetIntAttribute(info, "campaign", 1), Position = XmlHelper.GetStringAttribute(info, "position", null) };
			li.XPSCPerStar = XmlHelper.GetFloatAttribute(info, "xpscPerStar", 0);
			li.SndStar = Enum(info, "sndStar", SecondStar.Fake);
			li.ValueForSndStar = XmlHelper.GetStringAttribute(info, "sndStarValue", string.Empty);
			li.MaxTimeForThirdStar = XmlHelper.GetFloatAttribute(info, "thirdStarTime", 0);
			li.MinGrenades = XmlHelper.GetIntAttribute(info, "minGrenades", 0);
			li.MinBazookas = XmlHelper.GetIntAttribute(info, "minBazookas", 0);
			li.IdTrialWeapon = XmlHelper.GetStringAttribute(info, "trialWeapon", null);
			li.IdTopSecretWeapon = XmlHelper.GetStringAttribute(info, "topSecretWeapon", null);
			li.IdRecommended = XmlHelper.GetStringAttribute(info, "recommended", null);
			li.RewardWarCach = XmlHelper.GetStringAttribute(info, "warCach", null);
			li.ExploisionMission = Flag(info, "explosion");
			li.MissionIconLocked = XmlHelper.GetStringAttribute(info, "iconLocked", null);
			li.MissionIconNotPassed = XmlHelper.GetStringAttribute(info, "iconNotPassed", null);
			li.MissionIconPassed = XmlHelper.GetStringAttribute(info, "iconPassed", null);
		}
		// Upsells and stages are direct children of the level element, not of info, so they are
		// collected even when info is missing.
		foreach (XmlNode u in node.SelectNodes("upsell"))
		{
			d.levelInfo.UpsellsInfo.Add(new UpsellInfo
			{
				ItemID = XmlHelper.GetStringAttribute(u, "item", null),
				Discount = XmlHelper.GetIntAttribute(u, "discount", 0),
				NewPrice = XmlHelper.GetIntAttribute(u, "price", 0),
				TitleText = XmlHelper.GetStringAttribute(u, "title", string.Empty),
				VictoryDeath = Flag(u, "victory")
			});
		}
		// The stage list index i is the i-th stage child. A stage without squad gets "default",
		// and one without difficulty gets Easy.
		foreach (XmlNode s in node.SelectNodes("stage"))
		{
			d.stages.Add(new StageInfo
			{
				Hivemind = XmlHelper.GetStringAttribute(s, "hivemind", null),
				TankID = XmlHelper.GetStringAttribute(s, "tank", null),
				AckackDescrID = XmlHelper.GetStringAttribute(s, "ackack", null),
				HumanEnemyTier = XmlHelper.GetStringAttribute(s, "tier", null),
				Squad = XmlHelper.GetStringAttribute(s, "squad", "default"),
				SpawnersDifficulty = Enum(s, "difficulty", SpawnerDifficulty.Easy)
			});
		}
		return d;
	}

	static bool Flag(XmlNode node, string name)
	{
		XmlAttribute a = node.Attributes[name];
		// True only for the text "1" or for "true" in any case; "yes", "0", an empty value or a
		// missing attribute all give false.
		return a != null && (a.Value == "1" || a.Value.ToLower() == "true");
	}

	static T Enum<T>(XmlNode node, string name, T def) where T : struct
	{
		XmlAttribute a = node.Attributes[name];
		// A missing attribute gives def. Enum.Parse also accepts a numeric string, and an empty
		// value throws.
		return a == null ? def : (T)System.Enum.Parse(typeof(T), a.Value, true);
	}

	/// <summary>
	/// World bounds enclosing the renderers of all decorations; an empty list gives empty bounds
	/// at the origin.
	/// </summary>
	public static Bounds CalculateDecorationsBoundingBox(Decoration[] decorations)
	{
		// Starts as a zero-size box at the origin. The first renderer found replaces it outright
		// instead of being encapsulated, so the origin is not pulled into the result. With no
		// renderers at all, the origin box is returned.
		Bounds bounds = new Bounds(Vector3.zero, Vector3.zero);
		bool first = true;
		foreach (Decoration decoration in decorations)
		{
			foreach (Renderer r in decoration.GetComponentsInChildren<Renderer>())
			{
				if (first)
					bounds = r.bounds;
				else
					bounds.Encapsulate(r.bounds);
				first = false;
			}
		}
		return bounds;
	}

	public static Mesh OptimizeMesh(Mesh mesh)
	{
		// Mesh.Optimize reorders the mesh's own data, and the same mesh object is returned.
		mesh.Optimize();
		return mesh;
	}

	/// <summary>
	/// Destroys at the end of the frame while playing, and at once in the editor.
	/// </summary>
	public static void DestroySafe(UnityEngine.Object obj)
	{
		// Unity's overloaded null test is true both for null and for an already destroyed object,
		// so both are skipped.
		if (obj == null)
			return;
		// Unity does not allow Destroy outside play mode, hence the split.
		if (Application.isPlaying)
			UnityEngine.Object.Destroy(obj);
		else
			UnityEngine.Object.DestroyImmediate(obj);
	}
}
