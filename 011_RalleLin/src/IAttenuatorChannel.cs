/*
 * Attenuator control for one channel: availability, on and automatic flags, and a combined setter.
 */
namespace RalleLin
{
    public interface IAttenuatorChannel
    {
        bool IsAttenuatorAvailable();
        bool IsAttenuatorOn { get; set; }
        bool IsAttenuatorAutomatic { get; set; }
        bool SetAttenuatorStatus(bool isAuto, bool isOn);
    }

}
