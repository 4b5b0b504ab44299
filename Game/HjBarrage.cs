/*
 * Fires a limited volley of projectiles from this transform: after an initial delay, each shot
 * waits a random number of frames, aims at a random point in a box and hands flight and impact to
 * an HjBarrageBullet. Enabling the object refills the count and restarts the clock, so toggling it
 * fires a fresh volley.
 */
using UnityEngine;
using System.Collections.Generic;

public class HjBarrage : MonoBehaviour {
    private int _randomFrame = 0;
    private int _currentFrame = 0;
    public GameObject prefab;//鸡蛋预设
    public GameObject explode;//爆炸特效预设
	public float delay;//发射时间间隔
	private float currentTime = 0;//已发射时间
	public int currentNum = 0;//剩余发射数量
    public BoxCollider box;//发射范围
    public float duration;//飞行持续时间
	public int minFrame = 5;//最小时间间隔帧数
	public int maxFrame = 10;//最大时间
	public int num = 10;//发射数量
    public float y = 1.0f;

    private List<GameObject> _bulletList = new List<GameObject>();
    private List<GameObject> _explodeList = new List<GameObject>();

    public float EHdestroyTime = 1.0f;//效果销毁时间

	// Use this for initialization
	void Start () {
        currentNum = num;
		currentTime = 0;
		setRandomFrame ();
    }
    void OnEnable()
    {
        currentNum = num;
        currentTime = 0;
        setRandomFrame();
    }
    void setRandomFrame()
    {
        // Unity's integer Random.Range excludes the maximum, so with the defaults 5 and 10 the gap
        // is 5 to 9 frames.
        _randomFrame = Random.Range(minFrame, maxFrame);
    }
	// Update is called once per frame
	void Update () {
		currentTime += Time.deltaTime;
        _currentFrame++;
		// currentTime is not reset after a shot, so delay only holds back the first shot and later
		// shots are paced by frames alone.
		if (currentNum > 0 && currentTime >= delay && _currentFrame >= _randomFrame) {
            _currentFrame = 0;
			setRandomFrame();
            GameObject go = (GameObject)Instantiate(prefab, transform.position, transform.rotation);
            
			// The box offset is rotated into this object's frame and added to its position, so the
			// targets follow the launcher's orientation.
			Vector3 destPoint = transform.position + transform.rotation * getPoint();
            go.transform.LookAt(destPoint);
            HjBarrageBullet bg = go.AddComponent<HjBarrageBullet>();
            if (bg)
            {
                bg.start(explode, destPoint, duration, EHdestroyTime);
            }
        
            currentNum--;
		}
	}
    GameObject getExplode()
    {
        GameObject explode = null;
        foreach (GameObject go in _explodeList)
        {
            if (!go.activeSelf)
            {
                explode = go;
            }
        }
        return explode;
    }
    GameObject getBullet()
    {
        GameObject bullet = null;
        foreach (GameObject go in _bulletList)
        {
            if (!go.activeSelf)
            {
                bullet = go;
            }
        }
        return bullet;
    }

    Vector3 getPoint()
    {
        Vector3 point = new Vector3();

        // Without a box the offset stays zero and every bullet flies to the launcher's own
        // position.
        if (box)
        {
            point.x = box.center.x + box.size.x * Random.Range(-0.5f, 0.5f);
            point.z = box.center.z + box.size.z * Random.Range(-0.5f, 0.5f);
            point.y = box.center.y + box.size.y * Random.Range(-0.5f, 0.5f);
        }
        return point;
    }
}
