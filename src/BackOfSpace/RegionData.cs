using System.Collections.Generic;

namespace BackOfSpace {
    public class RegionData {
        public string name;
        public List<Country> countries = new List<Country>();

        public RegionData(string _name) {
            name = _name;
        }

        public int SatellitesCount() {
            int count = 0;
            foreach (Country c in countries) {
                count += c.sattelites.Count;
            }
            return count;
        }

        /// <summary>
        /// The index across the region's countries in order, or -1 when the satellite is not in
        /// this region.
        /// </summary>
        public int GetSatteliteIndex(Sattelite _sattelite) {
            int index = 0;
            foreach (Country c in countries) {
                int inCountry = c.sattelites.IndexOf(_sattelite);
                if (inCountry >= 0) return index + inCountry;
                index += c.sattelites.Count;
            }
            return -1;
        }
    }
}
