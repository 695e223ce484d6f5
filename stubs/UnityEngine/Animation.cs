// Stand-in for the Unity engine (not Unity): Animator with parameters kept and host-bound animation events; no clips play.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animator : Behaviour, IEngineUpdate
    {
        [Serializable]
        class Binding { public string trigger, message; public float delay; }

        List<Binding> bindings = new List<Binding>();              // copied by Instantiate: a prefab's bindings hold for its clones
        [NonSerialized] Dictionary<string, float> values = new Dictionary<string, float>();
        [NonSerialized] List<(string message, float time)> pending = new List<(string, float)>();

        /// <summary>Host-facing: after SetTrigger(trigger), `delay` seconds of scaled time later the message is sent to
        /// this Animator's GameObject (DontRequireReceiver), as the animation event of the trigger's clip would be.</summary>
        public void BindEvent(string trigger, string message, float delay)
            => bindings.Add(new Binding { trigger = trigger, message = message, delay = delay });

        public void SetTrigger(string name)
        {
            foreach (var b in bindings)
                if (b.trigger == name) pending.Add((b.message, Time.time + b.delay));
        }
        public void SetBool(string name, bool value) => values[name] = value ? 1f : 0f;

        public void EngineUpdate()
        {
            for (int i = 0; i < pending.Count; i++)
            {
                if (pending[i].time > Time.time) continue;
                var message = pending[i].message;
                pending.RemoveAt(i--);
                gameObject.SendMessage(message, SendMessageOptions.DontRequireReceiver);
                if (this == null) return;
            }
        }

        protected internal override void EngineDisable() => pending.Clear();
    }
}
