namespace HTCWeatherMaster
{
    /// <summary>
    /// One city of the storage card file written and read by DBSerialization.
    /// </summary>
    public class CityDBEntry
    {
        public string cityName;
        public string state;
        public string country;
        public string accuweatherCode;
    }
}
