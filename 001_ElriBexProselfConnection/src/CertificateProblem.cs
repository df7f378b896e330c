/*
 * Names certificate validation outcomes as int codes: VALID is zero and each problem has its own
 * nonzero code, from 0x800B0101 to 0x800B0110.
 */
namespace ElriBex.Proself.Connection {

	public enum CertificateProblem : int
	{
		VALID                     = 0,
		/// <summary>
		/// Every hex literal here exceeds int.MaxValue, so unchecked is needed for the constant
		/// cast to compile; it reinterprets the bits, making each problem value negative.
		/// </summary>
		EXPIRED                   = unchecked((int)0x800B0101),
		VALIDITYPERIODNESTING     = unchecked((int)0x800B0102),
		ROLE                      = unchecked((int)0x800B0103),
		PATHLENCONST              = unchecked((int)0x800B0104),
		CRITICAL                  = unchecked((int)0x800B0105),
		PURPOSE                   = unchecked((int)0x800B0106),
		ISSUERCHAINING            = unchecked((int)0x800B0107),
		MALFORMED                 = unchecked((int)0x800B0108),
		UNTRUSTEDROOT             = unchecked((int)0x800B0109),
		CHAINING                  = unchecked((int)0x800B010A),
		REVOKED                   = unchecked((int)0x800B010B),
		UNTRUSTEDTESTROOT         = unchecked((int)0x800B010C),
		REVOCATION_FAILURE        = unchecked((int)0x800B010D),
		CN_NO_MATCH               = unchecked((int)0x800B010E),
		WRONG_USAGE               = unchecked((int)0x800B010F),
		UNTRUSTEDCA               = unchecked((int)0x800B0110)

	}


}
