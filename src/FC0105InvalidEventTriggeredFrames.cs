/*
 * Checks that each event-triggered frame gives a collision resolving schedule table exactly when
 * the protocol version is above LIN 2.0. Frames come from the database and are matched by name to
 * their blocks in the event-triggered frames section; a frame without a valid block is skipped.
 * Each mismatch is reported at the frame block's line and makes the result false. A null reader or
 * model gives CheckFailed.
 */
namespace Vector.FileEditors.LINConsistencyChecker
{
    class FC0105InvalidEventTriggeredFrames : LINFormatCheckBase
    {
        public FC0105InvalidEventTriggeredFrames()
            : base(105)
        {
            // The base constructor sets number 105, and check 102 is listed as this check's
            // requirement.
            predefinedRequirements = new uint[] { 102 };
        }

        internal override bool Run(LDFReader ldf)
        {
            bool result = true;
            if (ldf != null && ldf.Model != null)
            {
                Container container = ldf.Model.FindContainer(CheckerResources.KeywordLDFEventTriggeredFrames);
                COMdbLib.ILINEventTriggeredFrameSet etfs = CheckerDatabase.EventTriggeredFrames(ldf);
                if (etfs != null && container != null && container.IsValid())
                {
                    foreach (COMdbLib.ILINEventTriggeredFrame etf in etfs)
                    {
                        Container etfContainer = container.FindContainer(LINFormat.GetOrginalName(etf.Name, ldf));
                        if (etfContainer != null && etfContainer.IsValid())
                        {
                            // The two version tests are exclusive. A table set in a file of LIN
                            // 2.0 or lower is reported as an invalid property, and the message
                            // names that table.
                            if ((null != etf.CollisionResolvingScheduleTable) && (!CheckerDatabase.IsHigherVersionThan(ldf, CheckerResources.KeywordLIN20ProtocolVersion)))
                            { //preconditions valid for LIN1.3,LIN2.0
                                SubmitError(etfContainer.Line, string.Format(CheckerResources.ErrorDescFormatInvalidETFProperty, CheckerDatabase.ProtocolVersion(ldf)),
                                        string.Format(CheckerResources.ErrorDescSource_4, LINFormat.GetOrginalName(etf.Name, ldf), LINFormat.GetOrginalName(etf.CollisionResolvingScheduleTable.Name, ldf)),
                                        string.Empty);
                                result = false;
                            }
                            // A missing table in a file above LIN 2.0 is reported as a missing
                            // mandatory property of the frame.
                            if ((null == etf.CollisionResolvingScheduleTable) && (CheckerDatabase.IsHigherVersionThan(ldf, CheckerResources.KeywordLIN20ProtocolVersion)))
                            {//preconditions valid for LIN2.1,LIN2.2,SAEJ2602,ISO17987-x
                                SubmitError(etfContainer.Line, CheckerResources.ErrorDescFormatMissingMainProperty,
                                        string.Format(CheckerResources.ErrorDescSource_2, LINFormat.GetOrginalName(etf.Name, ldf), CheckerResources.KeywordLINCollisionResolutionTable),
                                        string.Empty);
                                result = false;
                            }
                        }
                    }
                }
            }
            else
            {
                // Reached only when the reader or its model is null.
                result = CheckFailed();
            }
            return result;
        }
    }
}
