// Stand-in for the RENVETEC shield effect component (not its maker's code): visual only, a hit changes nothing.
namespace RENVETEC
{
    public class RENVETECShield : UnityEngine.MonoBehaviour
    {
        public void OnHit(UnityEngine.Vector3 hitPos, float hitPower) { }
    }
}
