// Stand-in for Unity: MonoBehaviour with its coroutines, and WaitForSeconds.
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class MonoBehaviour : Component
    {
        private List<KeyValuePair<IEnumerator, float>> _coroutines;
        private int _stops;

        /// <summary>
        /// Starts the coroutine method of that name: it runs at once up to its first yield.
        /// </summary>
        public void StartCoroutine(string methodName)
        {
            MethodInfo method = GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            Advance((IEnumerator)method.Invoke(this, null));
        }

        public void StopAllCoroutines()
        {
            _coroutines?.Clear();
            _stops++;
        }

        /// <summary>
        /// Resumes the coroutines whose wait is over.
        /// </summary>
        internal void RunCoroutines()
        {
            if (_coroutines == null)
                return;
            foreach (KeyValuePair<IEnumerator, float> coroutine in _coroutines.ToArray())
            {
                if (coroutine.Value <= Scene.Time && _coroutines.Remove(coroutine))
                    Advance(coroutine.Key);
            }
        }

        private void Advance(IEnumerator routine)
        {
            int stops = _stops;
            if (routine.MoveNext() && stops == _stops)
            {
                float wait = routine.Current is WaitForSeconds seconds ? seconds.Seconds : 0f;
                _coroutines ??= new List<KeyValuePair<IEnumerator, float>>();
                _coroutines.Add(new KeyValuePair<IEnumerator, float>(routine, Scene.Time + wait));
            }
        }
    }

    public sealed class WaitForSeconds
    {
        public WaitForSeconds(float seconds)
        {
            Seconds = seconds;
        }

        internal float Seconds { get; }
    }
}
