namespace Vector.FileEditors.LINConsistencyChecker
{
    /// <summary>
	/// This class will handle the ldf motorolla bitposition
    /// e.g. 
    /// signal bits      byte
    /// 0 1 2 3 4 5 6 7  --> 0
    /// 8 9 . . . . .15  --> 1
    /// 
    /// signal bit-poritions with intel-format --> 
    /// reflect to motorolla format     --> 
    /// start position                  --> 
    /// bit-length                      --> 
    /// calculate end signal-position   --> end position --> Signal will be overlapped between 9 and 15
    /// 
	/// e.g.: MyFirstSignalUnsignedIntel has 
	///		motorolla format: 0
	///		signed value: 0
	///		start position: 9
	///		bit length: 7
	///	calculate end position --> 15
    /// </summary>
    class LINEncoding
    {
		/// <summary>
		/// Reflect mirrors a bit inside its byte while keeping the byte. For example, pos 9 becomes
		/// 8*1 + 7 - 1 = 14, and pos 0 becomes 7.
		/// </summary>
		private static int Reflect(int pos) => 8 * (pos/8) + 7 - pos%8;
		/// <summary>
		/// Motorola start positions are reflected so that both byte orders can be compared on one
		/// numbering. Intel positions are used as they are.
		/// </summary>
		public static int ComparableSignalStart(bool isMotorola, int startPosition)  => (isMotorola) ? Reflect(startPosition) : startPosition;
		/// <summary>
		/// The end is start plus length minus 1 in that common numbering. For example, Motorola
		/// start 9 with length 2 gives 14 + 2 - 1 = 15.
		/// </summary>
		public static int ComparableSignalEnd(bool isMotorola, int startPosition, int bitLength) => (isMotorola) ? Reflect(startPosition) + bitLength - 1 : startPosition + bitLength - 1;
		/// <summary>
		/// The position is always reflected, whatever the byte order.
		/// </summary>
		public static int ComparableSignalUbitPos(int uBitPosition) => Reflect(uBitPosition);
	}
}
