/*
 * Moves its object linearly to a target over a set duration with iTween, then on arrival spawns
 * the explosion prefab at its final pose, destroys that after the given time, and removes itself.
 */
using UnityEngine;
public class HjBarrageBullet : MonoBehaviour {

    public void start(GameObject explode, Vector3 destPoint, float duration, float time)
    {
        iTween.MoveTo(this.gameObject, iTween.Hash("position", destPoint, "time", duration, "easeType", iTween.EaseType.linear, "oncomplete", "onArrive", "oncompletetarget", this.gameObject, "oncompleteparams", new object[] { this.gameObject, explode, time }));
    }
    void onArrive(object[] go)
    {
        GameObject eggExplode = (GameObject)Instantiate(go[1] as GameObject, (go[0] as GameObject).transform.position, (go[0] as GameObject).transform.rotation);
        Destroy(eggExplode, (float)go[2]);
        Destroy(go[0] as GameObject);
    }
}
