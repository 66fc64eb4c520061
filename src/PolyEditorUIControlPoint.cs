/*
 * A draggable vertex marker whose centre fill colour follows its edit state, with the outline
 * drawn by a separate UICircle.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using OpenCVForUnity;
using UnityEngine.UI.Extensions;

[RequireComponent(typeof(UICircle))]
public class PolyEditorUIControlPoint : MonoBehaviour
{
    public enum ControlPointState
    {
        Default = 0,
        Selected,
        Deletable,
        Unknown,
    };
    

    public Color DefaultCenterColor;
    public Color DeleteCenterColor;
    public Color SelectedCenterColor;

    public UICircle BorderCircle;
    public Text DbgText;


    public Color BorderColor {
        get {
            return this.BorderCircle.color;
        }
        set {
            BorderCircle.color = value;
        }
    }
    public float BorderThickness {  
        get { 
            return this.BorderCircle.thickness; 
        } 
        set { 
            this.BorderCircle.thickness = value; 
        } 
    }
    /// <summary>
    /// Cached fill circle, taken from this object's own required UICircle on first use.
    /// </summary>
    protected UICircle fill;

    protected UICircle Fill {
        get {
            if (fill == null) {
                fill = gameObject.GetComponent<UICircle> ();
            }
            return fill;
        }
    }

    protected int pointIndex = -1;

    public int Index {
        get {
            return pointIndex;
        }
        set {
            pointIndex = value;
        }
    }

    /// <summary>
    /// Starts as Unknown so that the first assignment of Default, Selected or Deletable always
    /// applies a colour.
    /// </summary>
    protected ControlPointState state = ControlPointState.Unknown;

    public ControlPointState State {
        get {
            return this.state;
        }
        // Recolours only when the state actually changes; setting Unknown stores the state but
        // leaves the current colour.
        set {
            if (this.state != value) {
                this.state = value;
                switch (this.state) {
                case ControlPointState.Default:                    
                    Fill.color = DefaultCenterColor;
                    break;
                case ControlPointState.Deletable:
                    Fill.color = DeleteCenterColor;
                    break;
                case ControlPointState.Selected:
                    Fill.color = SelectedCenterColor;
                    break;
                default:
                    break;
                }
            }
        }
    }    
}
