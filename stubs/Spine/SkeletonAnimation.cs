// Stand-in for the Spine.Unity skeleton renderer: a component whose animation speed (timeScale)
// the game sets; nothing is drawn here.
namespace Spine.Unity
{
    public class SkeletonAnimation : UnityEngine.MonoBehaviour
    {
        public float timeScale = 1f;
    }
}
