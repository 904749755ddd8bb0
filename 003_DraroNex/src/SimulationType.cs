/*
 * Two simulation kinds: Waves is pinned at zero, so TimeSimulation is one.
 */
namespace DraroNex
{
    public enum SimulationType
    {
        Waves = 0, 
        TimeSimulation
    }
}
