using System.Collections.Generic;
using UnityEngine;


/* COLOR PATTERN TO UNIFY BUTTONS:
 * 
 * Disabled -> Candela
 * Enabled -> White
 * Marked ( without Animation ) -> Yellow
 * Marked ( with Animation ) -> all White, then Yellow highlight animating
 * Pressed -> Red / Cherry
 * 
 * 
 */


public class ControlGroup
{
  private bool enabled;
  private bool pressed;
  private bool visible;
  private bool marked;

  //These variables are used to filter the Update() events, so buttons do not trigger multiple times on one button press event
  private bool controlPressed;
  /// <summary>
  /// Marked state is copied from here into marked during Update, so changes show one Update later.
  /// </summary>
  private bool controlMarked;

  public bool debug;
    
  public readonly static Color COLOR_ENABLED = new Color(1f, 1f, 1f, 1f); // WHITE
  public readonly static Color COLOR_PRESSED = new Color(1f, 0.1f, 0f, 1f); // ELECTRIC_CHERRY
  public readonly static Color COLOR_DISABLED = new Color(.5f, .5f, .5f, 1f); // CANDELA
  public readonly static Color COLOR_HIDDEN = new Color(0f, 0f, 0f, 0f); // BLACK
  public readonly static Color COLOR_MARKED = new Color(1f, .6f, 0f, 1f); // YELLOW
    
  private Animation anim;
  private MonoBehaviour control;
  private List<Renderer> linkedRenderers;

  /// <summary>
  /// Initializes a new instance of the <see cref="ControlGroup"/> class.
  /// </summary>
  /// <param name="control">MonoBehavior with SpriteBase object.</param>
  /// <param name="linkedObjects">Text based names of GameObjects.  Under same scope as control variable.</param>
  public ControlGroup(MonoBehaviour control, params string[] linkedObjects)
  {
    Init(control, linkedObjects);
  }
    
  public bool Enabled()
  {
    return enabled;
  }
    
  /// <summary>
  /// Initialize a new instance of the <see cref="ControlGroup"/> class.
  /// </summary>
  /// <param name="control">MonoBehavior with SpriteBase object.</param>
  /// <param name="linkedObjects">Text based names of Obhect that the control can be linked with</param>
  public void Init(MonoBehaviour control, params string[] linkedObjects)
  {
    //sets defaults
    enabled = true;
    pressed = false;
    visible = true;
    marked = false;
    controlPressed = false;
    controlMarked = false;
        
    //Gathers input from control and links delegate
    if (control is AutoSpriteControlBase)
      ((AutoSpriteControlBase)control).GetComponent<AutoSpriteControlBase>().AddInputDelegate(InputDelegate);

    //Adds renderers (sprites and lables are rendered elsewhere) to array
    linkedRenderers = new List<Renderer>();

    //Will check for wether the marking will be animation enabled :)
    anim = control.transform.GetComponent<Animation>();

    foreach (string s in linkedObjects)
    {
      if (debug)
        Debug.Log("_________ " + s);
      // Every named child must exist and have a Renderer, or Init fails.
      linkedRenderers.Add(control.transform.FindChild(s).GetComponent<Renderer>());
    }

    if (control.GetComponent<Renderer>())
    {
      linkedRenderers.Add(control.GetComponent<Renderer>());
    } 

    this.control = control;
  }
    
  /// <summary>
  /// Only repaints when the enabled, pressed or marked state changes, so colours set elsewhere stay
  /// until the next change.
  /// </summary>
  public void Update()
  {
    /**
    Disabled -> Candela
    Enabled -> White
    Marked ( without Animation ) -> Yellow
    Marked ( with Animation ) -> all White, then Yellow highlight animating
    Pressed -> Red / Cherry
     **/
    
    bool forceUpdate = false;
    //if enabled and visible
    if (enabled != (control.enabled && visible))
    {
      // A control counts as enabled only when its component is enabled and it is set visible.
      enabled = (control.enabled && visible);
      forceUpdate = true;
    }

    if( pressed != controlPressed)
    {
      pressed = controlPressed;
      if(enabled == true)
        forceUpdate = true;
    }

    if (marked != controlMarked)
    {
      marked = controlMarked;
      // A press outranks marking, so a mark change during a press does not repaint.
      if(enabled && !pressed)
        forceUpdate = true; // no need to update if the control is pressed
    }

    if (forceUpdate)
    {
      if (control is AutoSpriteControlBase)
      {
        AutoSpriteControlBase asb = control.GetComponent<AutoSpriteControlBase>();

        if (enabled == true)
        {
          if (pressed)
            asb.SetColor(COLOR_PRESSED);
          else if (marked)
          {
            if (anim != null)
            {
              asb.SetColor(COLOR_ENABLED);
              anim.Play();                        
            }
            else
              asb.SetColor(COLOR_MARKED);
          }
          else
            asb.SetColor(COLOR_ENABLED);

          asb.Hide(false);
        }
        else
        {
          if (visible == false)
            asb.Hide(true);

          // A disabled but visible control is drawn fully transparent rather than hidden.
          asb.SetColor(COLOR_HIDDEN);
        }
      }

      setRendererEnabled(enabled);
    }
    
    if(marked && pressed == false && anim != null && control is SpriteBase)
    {
      // updates vertex colors when mesh animation enabled
      UpdateVertexColor(control.GetComponent<SpriteBase>());
    }


    // The press flag is cleared every frame, so the control shows as pressed only while input
    // events keep arriving.
    controlPressed = false;
  }

  private void setRendererEnabled(bool enabled)
  {
    if (linkedRenderers.Count > 0)
    {
      foreach (Renderer r in linkedRenderers)
      {
        r.enabled = enabled;
      }
    }
  }

  public void SetVisibility(bool visible)
  {
    this.visible = visible;
  }
    
  public void SetMarked(bool marked)
  {
    controlMarked = marked;
  }

  private void InputDelegate(ref POINTER_INFO ptr)
  {
    // Every input event counts as a press except the four release-like events below.
    controlPressed = true;

    switch (ptr.evt)
    {
      case POINTER_INFO.INPUT_EVENT.RELEASE:
      case POINTER_INFO.INPUT_EVENT.TAP:
      case POINTER_INFO.INPUT_EVENT.MOVE_OFF:
      case POINTER_INFO.INPUT_EVENT.RELEASE_OFF:
        controlPressed = false;
        break;
    }
  }
    
  //for highlighted menu items
  private void UpdateVertexColor(SpriteBase obj)
  {
    if (obj.animation.isPlaying)
      obj.spriteMesh.UpdateColors(obj.color);
  }
}
