/// <summary>
/// The noise units make; zombies come to it.
/// </summary>
public class NoiseManager
{
    public interface INoiseEntity
    {
        NoiseEmitter NoiseEmitter { get; set; }
    }

    public class NoiseEmitter
    {
        public int Noise { get; private set; }

        public void EmitNoise(int noise)
        {
            Noise += noise;
        }
    }
}
