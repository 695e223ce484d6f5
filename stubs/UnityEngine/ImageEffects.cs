// Stand-in for the Unity Standard Assets image effect (not Unity): BlurOptimized, a MonoBehaviour only switched on and off.
namespace UnityStandardAssets.ImageEffects
{
    public class BlurOptimized : UnityEngine.MonoBehaviour
    {
    }
}
