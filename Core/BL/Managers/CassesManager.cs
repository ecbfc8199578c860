/*
 * Hands a request for the Cashbox list, with its cancellation token and language code, through to
 * the data-layer CassesManager and returns that layer's result unchanged; the result carries
 * either the list or only a CallError, depending on which constructor built it.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Core.DL;

namespace Core.BL.Managers
{
    public static class CassesManager
    {
        public class GetCassesCompletedEventArgs : BaseApiCallCompletedEventArgs
        {
            private List<Cashbox> _Casses;
            public List<Cashbox> Casses
            {
                get { return _Casses; }
                set
                {
                    _Casses = value;
                }
            }

            public GetCassesCompletedEventArgs(CallError error) : base(error) { }
            public GetCassesCompletedEventArgs(List<Cashbox> Casses, CallError error) : base(error)
            {
                this.Casses = Casses;
            }
        }

        public static async Task<GetCassesCompletedEventArgs> GetCassesTaskAsync(CancellationToken token, string LangIso3)
        {
            var _data = await DAL.CassesManager.GetCassesTaskAsync(token, LangIso3);
            return _data;
        }
    }
}
