/*
 * An immutable message carrying one integer index, fixed when it is created.
 */
namespace ZallaLor.Client.UserControls.Events
{
    public class ReloadPickList
    {
        private readonly int index;

        public int Index => index;

        public ReloadPickList(int index)
        {
            this.index = index;
        }
    }
}
