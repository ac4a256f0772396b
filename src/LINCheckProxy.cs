/*
 * A check with only a UID. Run always returns false, and SubmitError is made public so other code
 * can file findings under that UID.
 */
namespace Vector.FileEditors.LINConsistencyChecker
{
    internal class LINCheckProxy : LINCheckBase
    {
        public LINCheckProxy(uint id) : base(id) { }

        internal override bool Run(LDFReader document)
        {
            return false;
        }

        new public void SubmitError(LINCheckError err)
        {
            base.SubmitError(err);
        }
    }
}
