// Stands in for Unity's Animator: named states whose lengths the scene sets, and CrossFade, which takes
// effect on the next animator update (the next frame).
using System.Collections.Generic;

namespace UnityEngine
{
    public struct AnimatorStateInfo
    {
        public AnimatorStateInfo(string name, float length) { this.name = name; this.length = length; }
        /// <summary>Stand-in only: the state's name.</summary>
        public string name { get; }
        /// <summary>In seconds.</summary>
        public float length { get; }
    }

    public class Animator : Behaviour
    {
        [SerializeField] List<AnimatorStateInfo> m_States = new();
        /// <summary>The state played until the first CrossFade.</summary>
        [SerializeField] string m_DefaultState;
        string current, previous;
        int changedFrame = -1;

        /// <summary>Stand-in only: adds or replaces a named state; the first one added is the default.</summary>
        public void SetState(string name, float length)
        {
            m_States.RemoveAll(s => s.name == name);
            m_States.Add(new AnimatorStateInfo(name, length));
            m_DefaultState ??= name;
        }

        /// <summary>Stand-in only: the state GetCurrentAnimatorStateInfo reports now.</summary>
        public string CurrentStateName => changedFrame == Time.frameCount ? previous : current ?? m_DefaultState;

        public void CrossFade(string stateName, float normalizedTransitionDuration, int layer, float normalizedTimeOffset)
        {
            if (!m_States.Exists(s => s.name == stateName))
            {
                Debug.LogWarning($"Animator.CrossFade: State could not be found: {stateName}");
                return;
            }
            if (changedFrame != Time.frameCount) previous = CurrentStateName;
            current = stateName;
            changedFrame = Time.frameCount;
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layer) =>
            m_States.Find(s => s.name == CurrentStateName);
    }
}
