/*
 * Holds only a satellite's name, set once by its constructor.
 */
namespace BackOfSpace {
    public class Sattelite {
        public string name;

        public Sattelite(string _name) {
            name = _name;
        }
    }
}
