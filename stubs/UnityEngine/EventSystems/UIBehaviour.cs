// Stand-in for UnityEngine.EventSystems.UIBehaviour: base of the UI components; its lifecycle
// methods are virtual so UI subclasses override them (the lifecycle calls them by name).
namespace UnityEngine.EventSystems
{
    [RequireComponent(typeof(RectTransform))]
    public abstract class UIBehaviour : MonoBehaviour
    {
        protected virtual void Awake()
        {
        }

        protected virtual void OnEnable()
        {
        }

        protected virtual void Start()
        {
        }

        protected virtual void OnDisable()
        {
        }

        protected virtual void OnDestroy()
        {
        }

        // True while the component is enabled and its GameObject active in the hierarchy.
        public virtual bool IsActive()
        {
            return isActiveAndEnabled;
        }
    }
}
