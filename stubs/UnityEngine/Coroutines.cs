// Stand-in for Unity's coroutines: Coroutine, the yield instructions and WWW.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour _owner;
        internal IEnumerator _routine;
        internal Func<bool> _resume;
        internal int _waitFrame;
        internal bool _atEndOfFrame;
        internal bool _done;
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float _seconds;

        public WaitForSeconds(float seconds)
        {
            _seconds = seconds;
        }
    }

    /// <summary>
    /// Unity derives this class, and WaitUntil, from CustomYieldInstruction rather than from
    /// YieldInstruction.
    /// </summary>
    public sealed class WaitForSecondsRealtime : YieldInstruction
    {
        public WaitForSecondsRealtime(float time)
        {
            waitTime = time;
        }

        public float waitTime { get; set; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public sealed class WaitUntil : YieldInstruction
    {
        internal readonly Func<bool> _predicate;

        public WaitUntil(Func<bool> predicate)
        {
            _predicate = predicate;
        }
    }

    // Reads a local file at once; a PNG gives a Texture2D of the size in its header.
    public sealed class WWW : YieldInstruction, IDisposable
    {
        private readonly byte[] _bytes;

        [Obsolete("Use UnityWebRequest, a fully featured replacement which is more efficient and has additional features")]
        public WWW(string url)
        {
            try
            {
                _bytes = File.ReadAllBytes(url.StartsWith("file://") ? url.Substring("file://".Length) : url);
            }
            catch (Exception)
            {
                // A missing file gives the default texture.
            }
        }

        public Texture2D texture
        {
            get
            {
                // PNG: 8-byte signature, IHDR chunk (length, type) then big-endian width and height.
                bool png = _bytes != null && _bytes.Length >= 24 && _bytes[1] == 'P' && _bytes[2] == 'N' && _bytes[3] == 'G';
                // JPG data, which Unity's WWW decodes to its real size, gives an 8x8 texture here,
                // as any non-PNG bytes do.
                return png ? new Texture2D(ReadInt(_bytes, 16), ReadInt(_bytes, 20)) : new Texture2D(8, 8);
            }
        }

        // Nothing native is held.
        public void Dispose()
        {
        }

        private static int ReadInt(byte[] b, int at) => (b[at] << 24) | (b[at + 1] << 16) | (b[at + 2] << 8) | b[at + 3];
    }

    internal static class Coroutines
    {
        internal static readonly List<Coroutine> _running = new List<Coroutine>();

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            if (!owner._gameObject.activeInHierarchy)
            {
                Debug.LogError($"Coroutine couldn't be started because the the game object '{owner.name}' is inactive!");
                return null;
            }
            var coroutine = new Coroutine { _owner = owner, _routine = routine };
            _running.Add(coroutine);
            Advance(coroutine);
            return coroutine;
        }

        internal static void Stop(Coroutine coroutine)
        {
            if (coroutine != null)
            {
                coroutine._done = true;
            }
        }

        internal static void StopAll(MonoBehaviour owner)
        {
            foreach (var coroutine in _running.Where(c => c._owner == (object)owner))
            {
                coroutine._done = true;
            }
        }

        // After Update: every coroutine whose wait is over takes its next step.
        internal static void Tick()
        {
            foreach (var coroutine in _running.ToArray())
            {
                if (coroutine._done || coroutine._atEndOfFrame || Time.frameCount <= coroutine._waitFrame)
                {
                    continue;
                }
                bool resume;
                try
                {
                    resume = coroutine._resume == null || coroutine._resume();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    coroutine._done = true;
                    continue;
                }
                if (resume)
                {
                    Advance(coroutine);
                }
            }
            _running.RemoveAll(c => c._done);
        }

        internal static void EndOfFrame()
        {
            foreach (var coroutine in _running.Where(c => c._atEndOfFrame && !c._done).ToArray())
            {
                coroutine._atEndOfFrame = false;
                Advance(coroutine);
            }
            _running.RemoveAll(c => c._done);
        }

        internal static void Clear() => _running.Clear();

        private static void Advance(Coroutine coroutine)
        {
            bool more;
            try
            {
                more = coroutine._routine.MoveNext();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                more = false;
            }
            if (!more)
            {
                coroutine._done = true;
            }
            if (coroutine._done)
            {
                return;
            }
            coroutine._waitFrame = Time.frameCount;
            coroutine._resume = null;
            switch (coroutine._routine.Current)
            {
                case WaitForSeconds wait:
                    float until = Time.time + wait._seconds;
                    coroutine._resume = () => Time.time >= until;
                    break;
                case WaitForSecondsRealtime wait:
                    float untilRealtime = Time.unscaledTime + wait.waitTime;
                    coroutine._resume = () => Time.unscaledTime >= untilRealtime;
                    break;
                case WaitUntil wait:
                    coroutine._resume = wait._predicate;
                    break;
                case WaitForEndOfFrame:
                    coroutine._atEndOfFrame = true;
                    break;
                case Coroutine nested:
                    coroutine._resume = () => nested._done;
                    break;
                case AsyncOperation operation:
                    coroutine._resume = () => operation.isDone;
                    break;
                case IEnumerator nestedRoutine:
                    var child = Start(coroutine._owner, nestedRoutine);
                    coroutine._resume = () => child == null || child._done;
                    break;
            }
        }
    }
}
