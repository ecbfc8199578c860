namespace GUIAndroid.Screens
{
    public interface ISportSelectionListener
    {
        /// <summary>
        /// The selection arrives as an array of sport type ids, which may hold several.
        /// </summary>
        void SportTypeSelected(long[] sport_type_ids);
    }
}
