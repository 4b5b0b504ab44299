// Replaces the iTween library (own code written from its callers): MoveTo with linear easing and
// its oncomplete message.
using System.Collections;
using UnityEngine;

/// <summary>Moves its object to a point over some seconds, then sends the oncomplete message.</summary>
public class iTween : MonoBehaviour
{
    public enum EaseType
    {
        linear
    }

    Hashtable _args;
    Vector3 _from;
    float _elapsed;

    /// <summary>A table of the name, value pairs given.</summary>
    public static Hashtable Hash(params object[] args)
    {
        Hashtable table = new Hashtable();
        for (int i = 0; i + 1 < args.Length; i += 2)
        {
            table[args[i]] = args[i + 1];
        }
        return table;
    }

    /// <summary>Moves target to "position" over "time" seconds, then sends "oncomplete" with
    /// "oncompleteparams" to "oncompletetarget".</summary>
    public static void MoveTo(GameObject target, Hashtable args)
    {
        iTween tween = target.AddComponent<iTween>();
        tween._args = args;
        tween._from = target.transform.position;
    }

    void Update()
    {
        _elapsed += Time.deltaTime;
        float duration = System.Convert.ToSingle(_args["time"]);
        float f = duration <= 0 ? 1 : System.Math.Min(1, _elapsed / duration);
        Vector3 to = (Vector3)_args["position"];
        transform.position = _from + (to - _from) * f;
        if (f < 1)
        {
            return;
        }
        Destroy(this);
        GameObject completeTarget = _args["oncompletetarget"] as GameObject;
        if (_args.ContainsKey("oncomplete") && completeTarget != null)
        {
            completeTarget.SendMessage((string)_args["oncomplete"], _args["oncompleteparams"]);
        }
    }
}
