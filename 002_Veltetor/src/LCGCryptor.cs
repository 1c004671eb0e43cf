namespace Veltetor
{
    /// <summary>
    /// XORs data with a key stream from the linear congruential generator
    /// state = (multiplier * state + increment) mod modulus, seeded with the key; Encode also decodes.
    /// </summary>
    public class LCGCryptor
    {
        private readonly long multiplier;
        private readonly long increment;
        private readonly long modulus;

        public LCGCryptor(int multiplier, int increment, int modulus)
        {
            this.multiplier = multiplier;
            this.increment = increment;
            this.modulus = modulus;
        }

        public void Encode(byte[] buffer, int key)
        {
            long state = ((key % modulus) + modulus) % modulus;
            for (int i = 0; i < buffer.Length; ++i)
            {
                state = (multiplier * state + increment) % modulus;
                buffer[i] ^= (byte)state;
            }
        }
    }
}
