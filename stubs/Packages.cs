// Stand-in for Unity's packages (UI, AI, EventSystems, SceneManagement, Serialization, UIElements),
// TextMeshPro and NavMeshPlus, written for this project: not the packages. No rendering, no navmesh baking.
using UnityEngine;

namespace UnityEngine.UI
{
    public class Image : Behaviour
    {
        public Sprite sprite;
        public float fillAmount = 1f;
    }

    public class Toggle : Behaviour
    {
        public bool isOn;
    }
}

namespace TMPro
{
    public class TextMeshProUGUI : Behaviour
    {
        public string text = "";
        public Color color = Color.white;
        public void SetText(string value) => text = value;
    }
}

namespace UnityEngine.AI
{
    // Walks straight to its destination in the XY plane, at its speed.
    public class NavMeshAgent : Behaviour
    {
        public float speed = 3.5f;
        public Vector3 velocity;
        Vector2? destination;

        public bool SetDestination(Vector3 target)
        {
            destination = target;
            return true;
        }

        internal void Move(float deltaTime)
        {
            velocity = Vector3.zero;
            if (destination is not Vector2 target) return;
            Vector3 p = transform.position;
            Vector2 way = target - (Vector2)p;
            if (way.magnitude <= speed * deltaTime)
            {
                transform.position = new Vector3(target.x, target.y, p.z);
                destination = null;
                return;
            }
            velocity = way / way.magnitude * speed;
            transform.position = p + velocity * deltaTime;
        }
    }
}

namespace UnityEngine.EventSystems
{
    public class EventSystem : Behaviour
    {
        public static EventSystem current;
        // Set by the host while the pointer is over a UI element, for one frame.
        public static bool pointerOverUI;

        public EventSystem() => current = this;
        public bool IsPointerOverGameObject() => pointerOverUI;
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public int buildIndex;
    }

    // Loads the scene that the host registered under that index, at the start of the next frame.
    public static class SceneManager
    {
        public static void LoadScene(int sceneBuildIndex) => Engine.pendingScene = sceneBuildIndex;
        public static Scene GetActiveScene() => new() { buildIndex = Engine.sceneIndex };
    }
}

namespace UnityEngine.Serialization
{
    public class FormerlySerializedAsAttribute : System.Attribute
    {
        public FormerlySerializedAsAttribute(string oldName) { }
    }
}

namespace UnityEngine.UIElements
{
    public class VisualElement { }
}

namespace NavMeshPlus.Components
{
    // Nothing to bake in the stand-in.
    public class NavMeshSurface : Behaviour
    {
        public void BuildNavMesh() { }
    }
}
