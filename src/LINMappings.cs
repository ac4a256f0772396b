namespace Vector.FileEditors.LINConsistencyChecker
{
	/// <summary>
	/// This class checks LIN mapping between signals and frames.
	/// </summary>
	internal class LINMappings
	{
		/// <summary>
		/// With the signal as a parameter, return the corosponding frame if exists.
		/// </summary>
		/// <param name="sig">ISignal</param>
		/// <param name="ldf">The current LDFReader.</param>
		/// <returns>Corosponding frame or Null.</returns>
		public static COMdbLib.ILINFrame GetFrameFromSignal(COMdbLib.ISignal sig, LDFReader ldf)
		{
			COMdbLib.ILINFrameSet frames = CheckerDatabase.Frames(ldf);
			if (frames != null)
			{
				foreach (COMdbLib.ILINFrame thisframe in frames)
				{
					if (thisframe.MappedSignals != null)
					{
						foreach (COMdbLib.IMappedSignal thisMappedSig in thisframe.MappedSignals)
						{
							// The signal is found by reference equality against the mapped signal.
							// The first frame containing it is returned, so if the signal is
							// mapped in several frames, later ones are ignored.
							if (thisMappedSig.Signal == sig)
							{
								return thisframe;
							}
						}
					}
				}
			}
			return null;
		}
	}
}
