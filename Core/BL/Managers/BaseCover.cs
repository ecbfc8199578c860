/*
 * Stores event arguments as a compressed binary blob in a SQLite-mapped row keyed by Id. Writing
 * serializes the argument object and then zips the bytes into PackedBinaryData. Reading unzips and
 * then deserializes, so the two steps must stay in reverse order of each other. Subclasses fix the
 * argument type and add plain properties beside the blob, such as a date and language or a section
 * and timestamp.
 */
using System;
using System.Threading.Tasks;
using SQLite;

namespace Core.BL.Managers
{
    [Serializable]
    public class BaseCover<T>
    {
        [PrimaryKey]
        public int Id { get; set; }

        public byte[] PackedBinaryData { get; set; }

        /// <summary>
        /// T1 is chosen by the caller and is independent of T, so the blob must be read back as the
        /// same type it was written with.
        /// </summary>
        public async Task<T1> GetCover<T1>()
        {
            var Data = await Packer.UnzipAsync(PackedBinaryData);
            var _Args = await Serializer.BinaryDeserializeObjectAsync<T1>(Data);
            return _Args;
        }

        public async Task SetPackedBinaryDataFromArgsAsync(object Args)
        {
            var Data = await Serializer.BinarySerializeObjectAsync(Args);
            PackedBinaryData = await Packer.ZipAsync(Data);
        }

        /// <summary>
        /// Leaves PackedBinaryData null until one of the setters runs.
        /// </summary>
        public BaseCover() { }

        public BaseCover(object Args)
        {
            // Uses the synchronous path because a constructor cannot await.
            SetPackedBinaryDataFromArgs(Args);
        }

        public void SetPackedBinaryDataFromArgs(object Args)
        {
            var Data = Serializer.BinarySerializeObject(Args);
            PackedBinaryData = Packer.Zip(Data);
        }
    }

    [Serializable]
    public class BasePayloadCompletedEventArgsCover : BaseCover<BasePayloadCompletedEventArgs<SportType>>
    {
        public BasePayloadCompletedEventArgsCover() { }
        public BasePayloadCompletedEventArgsCover(BasePayloadCompletedEventArgs<SportType> Args)
            : base(Args) { }
    }

    [Serializable]
    public class GetScoresCompletedEventArgsCover : BasePayloadCompletedEventArgsCover
    {
        public DateTime Date { get; set; }
        public string LangIso3 { get; set; }

        public GetScoresCompletedEventArgsCover() : base() { }
        public GetScoresCompletedEventArgsCover(ScoresManager.GetScoresCompletedEventArgs Args, DateTime Date, string LangIso3)
            : base(Args)
        {
            this.Date = Date;
            this.LangIso3 = LangIso3;
        }
    }

    [Serializable]
    public class SectionCompletedEventArgsCover : BasePayloadCompletedEventArgsCover
    {
        public DateTime Timestamp { get; set; }
        public string Section { get; set; }

        public SectionCompletedEventArgsCover() : base() { }
        public SectionCompletedEventArgsCover(BasePayloadCompletedEventArgs<SportType> Args, string Section, DateTime Timestamp)
            : base(Args)
        {
            this.Timestamp = Timestamp;
            this.Section = Section;
        }
    }

    [Serializable]
    public class SectionCover<T> : BaseCover<T>
    {
        public DateTime Timestamp { get; set; }
        public string Section { get; set; }

        public SectionCover() : base() { }
        /// <summary>
        /// Only Args goes into the blob; Section and Timestamp stay readable as separate properties
        /// without unpacking.
        /// </summary>
        public SectionCover(T Args, string Section, DateTime Timestamp)
            : base(Args)
        {
            this.Timestamp = Timestamp;
            this.Section = Section;
        }
    }
}
