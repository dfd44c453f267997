/*
 * Declares the three outcomes of a registration attempt, with SUCCESS as zero.
 */
namespace License
{
    public enum RegistrationResult
    {
        SUCCESS = 0, WRONGSERIAL, TIMEOUT
    }
}
