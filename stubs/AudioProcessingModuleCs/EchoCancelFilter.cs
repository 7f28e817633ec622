// Stand-in for the echo canceller of the AudioProcessingModuleCs library. It cancels no echo, so it
// keeps none of the frames played.
namespace AudioProcessingModuleCs.Media.Dsp
{
    public class EchoCancelFilter
    {
        /// <summary>
        /// Takes the frame just played, the echo reference.
        /// </summary>
        public void RegisterFramePlayed(byte[] frame)
        {
        }
    }
}
