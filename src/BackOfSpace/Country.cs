/*
 * Holds a country's name and the satellites listed under it, starting empty.
 */
using System.Collections.Generic;

namespace BackOfSpace {
    public class Country {
        public string name;
        public List<Sattelite> sattelites = new List<Sattelite>();

        public Country(string _name) {
            name = _name;
        }
    }
}
