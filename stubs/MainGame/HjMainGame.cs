// Stand-in for the main game (not rebuilt): the loader adds it once its code is loaded.
using UnityEngine;

public class HjMainGame : MonoBehaviour
{
    void Awake()
    {
        Debug.Log("HjMainGame: the main game started");
    }
}
