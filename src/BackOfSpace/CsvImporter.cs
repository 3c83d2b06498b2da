/*
 * Builds satellites, countries and regions from CSV text assets when the object wakes, and keeps
 * the results in public lists that other code reads through the static main reference. Each asset
 * becomes one region. Each row adds a satellite and attaches it to a country that is found or
 * created by name.
 */
using System.Collections.Generic;
using UnityEngine;

namespace BackOfSpace {
    public class CsvImporter : MonoBehaviour {

        public TextAsset[] regionsCsvs;

        public List<Sattelite> sattelites = new List<Sattelite>();

        public List<Country> countries = new List<Country>();

        public List<RegionData> regions = new List<RegionData>();

        public static CsvImporter main;

        public void Awake() {
            main = this;
            sattelites = GetImportSattelitesCSV();
        }

        public List<Sattelite> GetImportSattelitesCSV() {

            List<Sattelite> importSattelites = new List<Sattelite>();

            // for every region
            foreach (TextAsset asset in regionsCsvs) {
                RegionData curRegionData = new RegionData(asset.name);
                // Commas and newlines both split the text, so it is read as flat triples. The
                // third field is skipped and a trailing incomplete triple is dropped; for example,
                // 7 tokens give 2 satellites.
                string[] data = asset.text.Split(new char[] { ',', '\n' });

                for (int i = 0; i < data.Length / 3; i++) {

                    string satName = data[i * 3];
                    string countryName = data[i * 3 + 1];

                    // create new sat
                    Sattelite curSattelite = new Sattelite(satName);
                    importSattelites.Add(curSattelite);

                    bool countryAlreadyCreated = IsCountryCreatedByName(countryName, out Country curCountry);

                    // A country is listed only under the region where its name first appears;
                    // later regions add satellites to that same object without listing it.
                    if (!countryAlreadyCreated) {
                        curCountry = new Country(countryName);
                        curCountry.sattelites.Add(curSattelite);
                        countries.Add(curCountry);
                        curRegionData.countries.Add(curCountry);
                    }
                    else {
                        curCountry.sattelites.Add(curSattelite);
                    }
                }
                regions.Add(curRegionData);
            }

            return importSattelites;
        }

        public bool IsCountryCreatedByName(string _countryName, out Country country) {
            foreach (Country c in countries) {
                if (c.name == _countryName) {
                    country = c;
                    return true;
                }
            }
            country = null;
            return false;
        }
    }
}
