/*
 * Runs cutscene instructions on an actor that has an Animation component on itself or on a child.
 * CutsceneCommandSequence reaches the handlers below through SendMessageUpwards, using "Cutscene"
 * plus the command name, so each handler takes a string or a GameObject. CutscenePlayAnimSequences
 * fills the commands queue from the animsequences XML config, and Update drains it. Whenever no
 * clip is playing, Update runs the front command and continues past LinkWeapon steps. After a
 * PlayAnimation step it stops until that clip ends. Start halts any clip so that nothing plays
 * before a command asks for it.
 */
using System.Collections.Generic;
using System.Xml;

public class CutsceneAnimationCommandInterpreter : UnityEngine.MonoBehaviour
{
    /// <summary>
    /// Cached Animation found on this object or its children; it stays null when there is none.
    /// </summary>
    private UnityEngine.Animation _animation;

    /// <summary>
    /// Repeats the child search only while the cached value is null, then keeps reusing the result.
    /// </summary>
    private UnityEngine.Animation Animation
    {
        get
        {
            if (_animation == null)
            {
                _animation = gameObject.GetComponentInChildren<UnityEngine.Animation>();
            }

            return _animation;
        }
    }

    void Start()
    {
        // Stops any clip and turns off automatic play, so the default clip does not start on its
        // own.
        _animation = gameObject.GetComponentInChildren<UnityEngine.Animation>();
        if (_animation)
        {
            _animation.Stop();
            _animation.playAutomatically = false;
        }
    }

    void CutscenePlayPlayerWinAnimation(string animationName)
    {
        // The argument is overwritten here: the clip is "win" unless the high-end check below
        // picks a weapon-specific one.
        animationName = "win";

        if (SylerenQualityRenderSettings.HiEndPlayer)
        {
            // Takes the weapon instance name up to "(Clone)" and lowers its case. For example,
            // "Smg5(Clone)" gives "smg5", which has length 4, contains "smg" and is not excluded,
            // so smgWin plays; "allybazooka" or "quadzooka" select bazookaWin.
            string weaponName = PlayerWeaponRoot.CurrentWeaponBehaviour.name.Substring(0, PlayerWeaponRoot.CurrentWeaponBehaviour.name.IndexOf("(Clone)")).ToLower();

            if (weaponName.Length > 3 && weaponName.Length < 6 && weaponName.Contains("smg") && weaponName != "smg7" && weaponName != "smg4" && weaponName != "smg9")
            {
                animationName = "smgWin";
            }
            else
                if (weaponName == "allybazooka" || weaponName == "quadzooka")
            {
                animationName = "bazookaWin";
            }
        }

        Utils.SetVisibilityForGameObject(gameObject, true);

        // Speed and time are reset because CutscenePlayReverseAnimation leaves a clip at speed -1
        // with its time at the end. StopAll halts every other clip on the component.
        Animation[animationName].speed = 1.0f;
        Animation[animationName].time = 0;
        Animation.Play(animationName, UnityEngine.PlayMode.StopAll);
    }

    void CutsceneResetPlayerAimingAngles(string time)
    {
        // Does nothing when there is no PlayerAnimatedModel on this object or its children.
        PlayerAnimatedModel target = GetComponentInChildren<PlayerAnimatedModel>();
        if (target != null)
        {
            float transitionTime = 1.0f;
            // Parsing uses the invariant culture, so "0.5" reads the same in every device locale.
            // TryParse leaves 0 on failure, so a bad string such as "abc" is set back to 1 rather
            // than 0.
            bool result = float.TryParse(time, System.Globalization.NumberStyles.Float | System.Globalization.NumberStyles.AllowThousands, System.Globalization.CultureInfo.InvariantCulture, out transitionTime);
            if (!result)
                transitionTime = 1f;

            target.ResetAimingAngles(transitionTime);
        }
    }

    void CutsceneLinkWeapon(string linkTransformTo)
    {
        // Both the target node and the Dummy_weap node are searched for by name under this actor.
        UnityEngine.Transform to = Utils.FindTransformRecursive(transform, linkTransformTo);
        UnityEngine.Transform Weap = Utils.FindTransformRecursive(transform, "Dummy_weap");

        UnityEngine.Vector3 correction = Weap.position - to.position;

        // Assigning parent keeps the weapon's world position and rotation, and from then on the
        // weapon follows the target transform.
        Weap.parent = to;
    }

    // enum animsequence commands
    enum ETypeAnimsequenceCommand
    {
        /// <summary>
        /// None marks an XML command name that was not recognised; LoadSequences drops it, and
        /// DoNextCommand would skip it.
        /// </summary>
        None,
        PlayAnimation,
        LinkWeapon,
    }

    // structure - animsequence command
    class AnimsequenceCommand
    {
        public ETypeAnimsequenceCommand _type;
        public string _parameter;

        public AnimsequenceCommand(ETypeAnimsequenceCommand type, string parameter)
        {
            _type = type;
            _parameter = parameter;
        }
    }

    /// <summary>
    /// Pending sequence steps, front first. The list stays null until the first
    /// CutscenePlayAnimSequences call, which keeps Update idle until then.
    /// </summary>
    List<AnimsequenceCommand> commands;

    void CutscenePlayAnimSequences(string animsequenceName)
    {
        // Any steps left from an earlier sequence are discarded, so the new sequence begins as
        // soon as no clip is playing.
        if (commands == null)
            commands = new List<AnimsequenceCommand>();
        else
            commands.Clear();

        LoadSequences(animsequenceName);
    }

    void CutscenePlayAnimation(string animationName)
    {
        Utils.SetVisibilityForGameObject(gameObject, true);

        Animation[animationName].speed = 1.0f;
        Animation[animationName].time = 0;
        Animation.Play(animationName, UnityEngine.PlayMode.StopAll);
    }

    void CutscenePlayReverseAnimation(string animationName)
    {
        Animation[animationName].speed = -1.0f;
        // Reverse playback starts from the end of the clip at speed -1, so the whole clip is
        // covered.
        Animation[animationName].time = Animation[animationName].length;
        Animation.Play(animationName, UnityEngine.PlayMode.StopAll);
    }

    void CutsceneLookAtActor(UnityEngine.GameObject targetObject)
    {
        UnityEngine.Quaternion rotation = UnityEngine.Quaternion.identity;
        // Changes only the rotation, toward the world-space direction from this actor to the
        // target; the actor's position does not change.
        rotation.SetLookRotation(targetObject.transform.position - transform.position);
        transform.rotation = rotation;
    }

    void CutsceneHideActor()
    {
        Utils.SetVisibilityForGameObject(gameObject, false);
        // Hiding also turns off the actor's animations, and CutsceneShowActor restores both.
        Utils.SetEnableGameObjectAnimations(gameObject, false);
    }

    void CutsceneDestroyActor()
    {
        // Destroy removes the actor later in the frame, not at the moment of this call.
        UnityEngine.Object.Destroy(gameObject);
    }

    void CutsceneShowActor()
    {
        Utils.SetVisibilityForGameObject(gameObject, true);
        Utils.SetEnableGameObjectAnimations(gameObject, true);
    }

    void CutsceneTeleport(UnityEngine.GameObject targetObject)
    {
        transform.position = targetObject.transform.position;
        transform.rotation = targetObject.transform.rotation;
    }

    void CutsceneDestroyObject(string transformName)
    {
        // DestroyImmediate removes the found child at once; a name with no match does nothing.
        UnityEngine.Transform searchingTransform = Utils.FindTransform(gameObject.transform, transformName);
        if (searchingTransform != null)
            UnityEngine.Object.DestroyImmediate(searchingTransform.gameObject);
    }

    private bool DoNextCommand()
    {
        // Returns true only when the next step may run in the same frame.
        if (commands.Count <= 0)
            return false;

        bool result = false;
        switch (commands[0]._type)
        {
            case ETypeAnimsequenceCommand.PlayAnimation:
                CutscenePlayAnimation(commands[0]._parameter);
                result = false;
                break;

            case ETypeAnimsequenceCommand.LinkWeapon:
                CutsceneLinkWeapon(commands[0]._parameter);
                // LinkWeapon finishes instantly, so returning true lets Update run the following
                // step at once. PlayAnimation returns false so the queue waits for that clip.
                result = true;
                break;
            default:
                break;
        }

        // The front step is removed after it runs, and this includes types that were not
        // recognised.
        commands.RemoveAt(0);

        return result;
    }

    void Update()
    {
        if (commands == null || commands.Count <= 0)
            return;

        // Example: the queue [LinkWeapon, PlayAnimation "a", PlayAnimation "b"] with nothing
        // playing links the weapon and starts "a" in this frame. It then starts "b" on the first
        // frame after "a" stops.
        bool doNext = false;
        if (Animation.isPlaying == false)
        {
            doNext = true;
        }

        while (doNext)
        {
            doNext = DoNextCommand();
        }
    }

    void LoadSequences(string animsequenceName)
    {
        if (commands == null)
            return;

        // The whole config is loaded again on every request; a config that fails to load adds no
        // steps.
        XmlDocument animsequencesXmlDoc = Utils.LoadXMLConfig("Assets/Configs/XML/cutscene_animsequences_desc.xml");
        if (animsequencesXmlDoc == null)
            return;

        XmlNodeList sequenceNodes = animsequencesXmlDoc.SelectNodes("animsequences/sequence");
        foreach (XmlNode curSequence in sequenceNodes)
        {
            XmlNode nameNode = curSequence.Attributes.GetNamedItem("name");
            if (nameNode == null)
                continue;

            // Every sequence whose name matches is appended in document order, not just the first
            // one.
            if (nameNode.Value != animsequenceName)
                continue;

            XmlNodeList commandNodes = curSequence.SelectNodes("command");
            foreach (XmlNode curCommand in commandNodes)
            {
                XmlNode typeNode = curCommand.Attributes.GetNamedItem("name");
                XmlNode parameterNode = curCommand.Attributes.GetNamedItem("parameter");

                // A command needs both a name and a parameter attribute; any command lacking
                // either is skipped.
                if (typeNode == null || parameterNode == null)
                    continue;

                ETypeAnimsequenceCommand cur_command = ETypeAnimsequenceCommand.None;

                if (typeNode.Value == "PlayAnimation")
                    cur_command = ETypeAnimsequenceCommand.PlayAnimation;
                else
                    if (typeNode.Value == "LinkWeapon")
                    cur_command = ETypeAnimsequenceCommand.LinkWeapon;

                if (cur_command == ETypeAnimsequenceCommand.None)
                    continue;

                commands.Add(new AnimsequenceCommand(cur_command, parameterNode.Value));
            }
        }
    }
}
