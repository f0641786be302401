// Stand-in for Unity: UnityEngine.Object, the base of what the engine holds, with Instantiate and Destroy.
namespace UnityEngine
{
    public class Object
    {
        public virtual string name { get; set; }

        /// <summary>
        /// Copies a GameObject with its components; the copy joins the loaded scene.
        /// </summary>
        public static T Instantiate<T>(T original) where T : Object
        {
            GameObject copy = (original as GameObject).Copy();
            Scene.Add(copy);
            return copy as T;
        }

        /// <summary>
        /// Destroys a GameObject at the end of the frame, as Unity does.
        /// </summary>
        public static void Destroy(Object obj)
        {
            Scene.Destroy(obj as GameObject);
        }
    }

    public class Sprite : Object
    {
    }

    public class AudioClip : Object
    {
    }
}
