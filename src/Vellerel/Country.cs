namespace Vellerel
{
    public class Country
    {
        public string code;
        public string name;
    }

    public class APIResponseCountries
    {
        public Country[] data;
    }
}
