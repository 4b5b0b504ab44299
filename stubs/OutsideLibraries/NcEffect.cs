// Replaces the Nc/Ns effect kit (own code written from its callers): the effect script base and
// the manager calls that pass speed and activation changes down an effect.
using UnityEngine;

/// <summary>Base of the effect scripts: hooks that the manager calls.</summary>
public class NcEffectBehaviour : MonoBehaviour
{
    public virtual void OnUpdateEffectSpeed(float fSpeedRate, bool bRuntime)
    {
    }

    public virtual void OnSetActiveRecursively(bool bActive)
    {
    }
}

public static class NsEffectManager
{
    /// <summary>Tells every effect script in go and its children the new speed.</summary>
    public static void AdjustSpeedRuntime(GameObject target, float fSpeedRate)
    {
        foreach (NcEffectBehaviour effect in target.GetComponentsInChildren<NcEffectBehaviour>(true))
        {
            effect.OnUpdateEffectSpeed(fSpeedRate, true);
        }
    }

    /// <summary>Tells every effect script in go and its children, then sets go active or not.</summary>
    public static void SetActiveRecursively(GameObject target, bool bActive)
    {
        foreach (NcEffectBehaviour effect in target.GetComponentsInChildren<NcEffectBehaviour>(true))
        {
            effect.OnSetActiveRecursively(bActive);
        }
        target.SetActive(bActive);
    }
}
