/*
 * Hides its object on Start and shows it again once delay seconds have passed, polling through a
 * callback registered with HjGlobalFrameManager.
 */
using UnityEngine;


public class HjEffectDelayStart : MonoBehaviour {
    
    private float _timeOut;
    public float delay;
	// Use this for initialization
	void Start () {
        startCount();
	}
	

    public void startCount()
    {
        _timeOut = Time.time + delay;
        HjGlobalFrameManager.GetInstance().Add(onTime, 2);
        this.gameObject.SetActive(false);
    }
    void delayRun()
    {
        HjGlobalFrameManager.GetInstance().Remove(onTime,2);
        if (this != null && this.gameObject != null)
        {
            this.gameObject.SetActive(true);
        }        
    }
    void onTime()
    {
        if (Time.time >= _timeOut)
        {
            // The callback unregisters itself on first expiry, so the object is activated only
            // once per startCount call.
            HjGlobalFrameManager.GetInstance().Remove(onTime,2);
            if (this != null && this.gameObject != null)
            {
                this.gameObject.SetActive(true);
            }
        }
    }
}
