using Vector.COMdbLib;

namespace Vector.FileEditors.LINConsistencyChecker
{
    internal class CheckerDatabase
    {
        /// <summary>
        /// Internal helper function
        /// </summary>
        /// <param name="reader"></param>
        /// <returns></returns>
        static IDatabase DB(LDFReader reader)
        {
            IDatabase db = null;

            if (reader != null)
                db = reader.DataBase;

            return db;
        }

		/// <summary>
		/// Returns the raw model text, or an empty string when the reader or its model is missing.
		/// </summary>
		public static string FileText(LDFReader reader)
		{
            string text = string.Empty;

            if (reader != null && reader.Model != null)
                text = reader.Model.GetText();

			return text;
		}

        /// <summary>
        /// Returns the protocol version for a database
        /// </summary>
        /// <param name="reader"></param>
        /// <returns>1.3, 2.0, 2.1, 2.2, J2602, ISO, OEMvariant</returns>
        public static string ProtocolVersion(LDFReader reader)
        {
            // Returns an empty string, not null, when there is no reader or bus. LanguageVersion
            // returns null in that case instead.
            string version = string.Empty;

            var bus = LINBus(reader);
            if (bus != null)
                version = bus.ProtocolVersion;

            return version;
        }

        /// <summary>
        /// Returns the LIN language version for a database
        /// </summary>
        /// <param name="reader"></param>
        /// <returns></returns>
        public static string LanguageVersion(LDFReader reader)
        {
            string version = null;

            var db = DB(reader);
            if (db != null)
				version = db.LINLanguageVersion;

            return version;
        }

        public static ILINBus LINBus(LDFReader reader)
        {
            ILINBus bus = null;

        var db = DB(reader);
			// Gives null when the network is not a LIN bus. Every bus-based accessor below then
			// returns null.
			if (db != null)
				bus = db.DBNetwork as ILINBus;

            return bus;
        }

        /// <summary>
        /// Return the master node object
        /// </summary>
        /// <param name="reader"></param>
        /// <returns></returns>
        public static ILINMasterNode Master(LDFReader reader)
        {
            ILINMasterNode  master = null;

            var bus = LINBus(reader);
            if (bus != null)
                master = bus.LINMasterNode;

            return master;
        }

        /// <summary>
        /// Returns all slave nodes
        /// </summary>
        /// <param name="reader"></param>
        /// <returns></returns>
        public static ILINSlaveNodeSet Slaves(LDFReader reader)
        {
            ILINSlaveNodeSet slaves = null;

            var bus = LINBus(reader);
            if (bus != null)
                slaves = bus.LINSlaveNodes;

            return slaves;
        }

        /// <summary>
        /// Return all encoding types
        /// </summary>
        /// <param name="reader"></param>
        /// <returns></returns>
        public static ILDFEncodingTypeSet EncodingTypes(LDFReader reader)
        {
            ILDFEncodingTypeSet encodings = null;

            var bus = LINBus(reader);
            if (bus != null)
                encodings = bus.LDFEncodingTypes;

            return encodings;
        }

        /// <summary>
        /// Returns all event triggered frames
        /// </summary>
        /// <param name="reader"></param>
        /// <returns></returns>
        public static ILINEventTriggeredFrameSet EventTriggeredFrames(LDFReader reader)
        {
            ILINEventTriggeredFrameSet frames = null;

            var bus = LINBus(reader);
            if (bus != null)
                frames = bus.LINEventTriggeredFrames;

            return frames;
        }

        /// <summary>
        /// Returns all LIN frames
        /// </summary>
        /// <param name="reader"></param>
        /// <returns></returns>
        public static ILINFrameSet Frames(LDFReader reader)
        {
            ILINFrameSet frames = null;

            var bus = LINBus(reader);
            if (bus != null)
                frames = bus.LINFrames;

            return frames;
        }

        /// <summary>
        /// Return all signals
        /// </summary>
        /// <param name="reader"></param>
        /// <returns></returns>
        public static ISignalSet Signals(LDFReader reader)
        {
            ISignalSet signals = null;

            var bus = LINBus(reader);
            if (bus != null)
                signals = ((IDBNetwork)bus).Signals;

            return signals;
        }

        /// <summary>
        /// Returns the schedule tables
        /// </summary>
        /// <param name="reader"></param>
        /// <returns></returns>
        public static ILINScheduleTableSet ScheduleTables(LDFReader reader)
        {
            ILINScheduleTableSet scheduleTables = null;

            var bus = LINBus(reader);
            if (bus != null)
                scheduleTables = bus.LINScheduleTables;

            return scheduleTables;
        }

        /// <summary>
        /// Return the sporadic frames
        /// </summary>
        /// <param name="reader"></param>
        /// <returns></returns>
        public static ILINSporadicFrameSet SporadicFrames(LDFReader reader)
        {
            ILINSporadicFrameSet  sporadicFrames = null;

            var bus = LINBus(reader);
            if (bus != null)
                sporadicFrames = bus.LINSporadicFrames;

            return sporadicFrames;
        }

        /// <summary>
        /// Return the unconditional frames
        /// </summary>
        /// <param name="reader"></param>
        /// <returns></returns>
        public static ILINUnconditionalFrameSet UnconditionalFrames(LDFReader reader)
        {
            ILINUnconditionalFrameSet frames = null;

            var bus = LINBus(reader);
            if (bus != null)
                frames = bus.LINUnconditionalFrames;

            return frames;
        }

		/// <summary>
		/// The OEM variant always counts as Motorola. Any other non-empty version uses the bus byte
		/// order. An empty version gives false.
		/// </summary>
		public static bool IsMotorola(LDFReader reader)
		{
			bool bRet = false;

			string protocolVersion = ProtocolVersion(reader);
			if (!string.IsNullOrEmpty(protocolVersion))
			{
				// The result of this call is discarded; the comparison below uses the value read
				// above.
				ProtocolVersion(reader);
				bRet = protocolVersion == CheckerResources.KeywordLINOEMvariantProtocolVersion
					|| LINBus(reader).GetByteOrder() == ByteOrder.ByteOrderMotorola;
			}

			return bRet;
		}

		public static bool IsOEMVariant(LDFReader reader)
		{
			bool bRet = false;

			string protocolVersion = ProtocolVersion(reader);
			if (!string.IsNullOrEmpty(protocolVersion))
			{
				bRet = protocolVersion == CheckerResources.KeywordLINOEMvariantProtocolVersion;
			}

			return bRet;
		}

        /// <summary>
        /// Returns if the LDF file is a J2602 file
        /// </summary>
        /// <param name="reader"></param>
        /// <returns></returns>
        public static bool IsJ2602(LDFReader reader)
		{
			bool bret = false;

			string protocolVersion = ProtocolVersion(reader);
			if (!string.IsNullOrEmpty(protocolVersion))
			{
				bret = IsJ2602(protocolVersion);
			}

			return bret;
        }

        /// <summary>
        /// Returns if the LDF file is a J2602 file
        /// </summary>
        /// <param name="version"></param>
        /// <returns></returns>
        public static bool IsJ2602(string version)
        {
            bool bret = false;

            if (!string.IsNullOrEmpty(version))
            {
                bret = version == CheckerResources.KeywordLINJ2602ProtocolVersion;
            }

            return bret;
        }

        /// <summary>
        /// Returns if the LDF is an ISO file
        /// </summary>
        /// <param name="reader"></param>
        /// <returns></returns>
        public static bool IsISO(LDFReader reader)
		{
			bool bret = false;

			string protocolVersion = ProtocolVersion(reader);
			if (!string.IsNullOrEmpty(protocolVersion))
			{
                bret = IsISO(protocolVersion);
			}

			return bret;
        }

        /// <summary>
        /// Returns if the LDF is an ISO file
        /// </summary>
        /// <param name="version"></param>
        /// <returns></returns>
        public static bool IsISO(string version)
        {
            bool bret = false;

            if (!string.IsNullOrEmpty(version))
            {
                bret = version == CheckerResources.KeywordLINISOProtocolVersion;
            }

            return bret;
        }

        /// <summary>
        /// Returns if the LDF file has the same version as the given version
        /// </summary>
        /// <param name="reader"></param>
        /// <param name="refVersion"></param>
        /// <returns></returns>
        public static bool IsEqualVersion(LDFReader reader, string refVersion)
		{
			bool bret = true;

			string protocolVersion = ProtocolVersion(reader);
			if (!string.IsNullOrEmpty(protocolVersion)
				&& !string.IsNullOrEmpty(refVersion))
			{
				bret = protocolVersion == refVersion;
			}

			return bret;
		}

        /// <summary>
        /// Returns if the LDF is higher than the given version
        /// </summary>
        /// <param name="reader"></param>
        /// <param name="version"></param>
        /// <returns></returns>
        public static bool IsHigherVersionThan(LDFReader reader, string version)
		{
			bool bret = true;

			string protocolVersion = ProtocolVersion(reader);
			if (!string.IsNullOrEmpty(version)
				&& !string.IsNullOrEmpty(protocolVersion))
			{
				// The file's own protocol version is passed as the reference that must be the
				// higher one.
				bret = IsHigherVersionThan(reader, protocolVersion, version);
			}

			return bret;
		}

        /// <summary>
        /// Returns if the LDF is higher than the given version
        /// </summary>
        /// <param name="reader"></param>
        /// <param name="refVersion"></param>
        /// <param name="version"></param>
        /// <returns></returns>
        public static bool IsHigherVersionThan(LDFReader reader, string refVersion, string version)
		{
            bool bret = false;

            if (!string.IsNullOrEmpty(version)
                && !string.IsNullOrEmpty(refVersion)
                && reader != null)
            {
                bret = IsHigherThanSpecificProtocolVersion(refVersion, version);
            }

            return bret;
        }

        /// <summary>
        /// Returns if the ref version is higher than the given version
        /// </summary>
        /// <param name="isHigherVersion"></param>
        /// <param name="isLowerVersion"></param>
        /// <returns></returns>
        public static bool IsHigherThanSpecificProtocolVersion(string isHigherVersion, string isLowerVersion)
        {
            bool bret = true;

            if (!string.IsNullOrEmpty(isHigherVersion)
                && !string.IsNullOrEmpty(isLowerVersion))
            {
                // Each branch starts from true and clears it if the lower version is at the same
                // rank or above. Any lower version not listed, including an unknown one, therefore
                // counts as lower.
                if (isHigherVersion == CheckerResources.KeywordLINISOProtocolVersion)
                {
                    bret &= isLowerVersion != CheckerResources.KeywordLINISOProtocolVersion;

                }
                else if (isHigherVersion == CheckerResources.KeywordLIN22ProtocolVersion)
                {
                    bret &= isLowerVersion != CheckerResources.KeywordLINISOProtocolVersion;
                    bret &= isLowerVersion != CheckerResources.KeywordLIN22ProtocolVersion;
                }
                else if (isHigherVersion == CheckerResources.KeywordLIN21ProtocolVersion)
                {
                    bret &= isLowerVersion != CheckerResources.KeywordLINISOProtocolVersion;
                    bret &= isLowerVersion != CheckerResources.KeywordLIN22ProtocolVersion;
                    bret &= isLowerVersion != CheckerResources.KeywordLIN21ProtocolVersion;
                }
                else if (isHigherVersion == CheckerResources.KeywordLIN20ProtocolVersion)
                {
                    bret &= isLowerVersion != CheckerResources.KeywordLINISOProtocolVersion;
                    bret &= isLowerVersion != CheckerResources.KeywordLIN22ProtocolVersion;
                    bret &= isLowerVersion != CheckerResources.KeywordLIN21ProtocolVersion;
                    bret &= isLowerVersion != CheckerResources.KeywordLIN20ProtocolVersion;
                    bret &= isLowerVersion != CheckerResources.KeywordLINJ2602ProtocolVersion;

                }
                else if (isHigherVersion == CheckerResources.KeywordLINJ2602ProtocolVersion)
                {
                    bret &= isLowerVersion != CheckerResources.KeywordLINISOProtocolVersion;
                    bret &= isLowerVersion != CheckerResources.KeywordLIN22ProtocolVersion;
                    bret &= isLowerVersion != CheckerResources.KeywordLIN21ProtocolVersion;
                    bret &= isLowerVersion != CheckerResources.KeywordLIN20ProtocolVersion;
                    bret &= isLowerVersion != CheckerResources.KeywordLINJ2602ProtocolVersion;

                }
                else if (isHigherVersion == CheckerResources.KeywordLIN13ProtocolVersion
                    || isHigherVersion == CheckerResources.KeywordLINOEMvariantProtocolVersion)
                {
                    bret = false;
                }
                else
                {
                    bret = false;
                }
            }

            return bret;
        }

		/// <summary>
		/// Check if the LIN file uses LIN 1.3 or OEM Variant
		/// </summary>
		/// <param name="reader"></param>
		/// <returns></returns>
		public static bool Is1xVersion(LDFReader reader)
		{
			bool bRet = true;

			string protocolVersion = ProtocolVersion(reader);
            bRet = Is1xVersion(protocolVersion);

			return bRet;
		}

        /// <summary>
        /// Check if the LIN file uses LIN 1.3 or OEM Variant
        /// </summary>
        /// <param name="version"></param>
        /// <returns></returns>
        public static bool Is1xVersion(string version)
        {
            bool bRet = true;

            if (!string.IsNullOrEmpty(version))
            {
                bRet = version == CheckerResources.KeywordLIN13ProtocolVersion
                    || version == CheckerResources.KeywordLINOEMvariantProtocolVersion;
            }
            else
            {
                bRet = false;
            }

            return bRet;
        }

        /// <summary>
        /// Check if the LIN file uses LIN 2.x
        /// </summary>
        /// <param name="reader"></param>
        /// <returns></returns>
        public static bool Is2xVersion(LDFReader reader)
        {
            bool bRet = true;

            string protocolVersion = ProtocolVersion(reader);
            bRet = Is2xVersion(protocolVersion);

            return bRet;
        }

        /// <summary>
        /// Check if the LIN file uses LIN 2.x
        /// </summary>
        /// <param name="version"></param>
        /// <returns></returns>
        public static bool Is2xVersion(string version)
        {
            bool bRet = true;

            if (!string.IsNullOrEmpty(version))
            {
                bRet = version == CheckerResources.KeywordLINJ2602ProtocolVersion
                    || version == CheckerResources.KeywordLIN20ProtocolVersion
                    || version == CheckerResources.KeywordLIN21ProtocolVersion
                    || version == CheckerResources.KeywordLIN22ProtocolVersion
                    || version == CheckerResources.KeywordLINISOProtocolVersion;
            }
            else
            {
                bRet = false;
            }

            return bRet;
        }
	}
}
