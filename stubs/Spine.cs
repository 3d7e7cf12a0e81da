// Stand-in for the Spine runtime for Unity (Spine, Spine.Unity, Spine.Unity.Modules): skeletal animation is not
// drawn. An animation state keeps the animation set on each track, advances it while its SkeletonAnimation is
// enabled and fires the events the host gave that animation; a ragdoll's Apply gives a root body of rootMass.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Spine
{
    public class EventData
    {
        public string Name { get; }
        public EventData(string name) { Name = name; }
    }

    public class Event
    {
        public EventData Data { get; }
        public Event(EventData data) { Data = data; }
    }

    public class TrackEntry
    {
        public string Animation;
        public bool Loop;
        public float TrackTime;
    }

    public class AnimationState
    {
        public delegate void TrackEntryEventDelegate(TrackEntry trackEntry, Event e);
        public event TrackEntryEventDelegate Event;
        public float TimeScale = 1f;
        public readonly Dictionary<int, TrackEntry> tracks = new Dictionary<int, TrackEntry>();

        public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop) =>
            tracks[trackIndex] = new TrackEntry { Animation = animationName, Loop = loop };

        // Each (animation, time, event) key whose time is passed fires Event; looping animations wrap at duration.
        internal void Update(float deltaTime, float duration, List<(string animation, float time, string name)> keys)
        {
            foreach (TrackEntry entry in tracks.Values)
            {
                float from = entry.TrackTime, to = from + deltaTime * TimeScale;
                entry.TrackTime = to;
                foreach (var key in keys)
                {
                    if (key.animation != entry.Animation) continue;
                    for (float t = key.time + (float)Math.Floor(from / duration) * duration; t < to; t += duration)
                        if (t >= from) Event?.Invoke(entry, new Event(new EventData(key.name)));
                    if (!entry.Loop) break;
                }
            }
        }
    }

    public class Skeleton
    {
        public string Skin;
        public void SetSkin(string skinName) => Skin = skinName;
    }
}

namespace Spine.Unity
{
    [AttributeUsage(AttributeTargets.Field)]
    public class SpineAnimation : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public class SpineSkin : Attribute { }

    public class SkeletonAnimation : MonoBehaviour
    {
        public Spine.AnimationState state = new Spine.AnimationState();
        public Skeleton skeleton = new Skeleton();
        public float animationDuration = 1f;
        public List<(string animation, float time, string name)> eventKeys = new List<(string, float, string)>();

        void Update() => state.Update(Time.deltaTime, animationDuration, eventKeys);

        internal override void OnCloned()
        {
            state = new Spine.AnimationState();
            skeleton = new Skeleton();
            eventKeys = new List<(string, float, string)>(eventKeys);
        }
    }
}

namespace Spine.Unity.Modules
{
    public class SkeletonRagdoll2D : MonoBehaviour
    {
        public float rootMass = 20f;
        public Rigidbody2D RootRigidbody { get; private set; }

        public void Apply()
        {
            var root = new GameObject(gameObject.name + " RagdollRoot");
            root.transform.position = transform.position;
            RootRigidbody = root.AddComponent<Rigidbody2D>();
            RootRigidbody.mass = rootMass;
        }
    }
}
