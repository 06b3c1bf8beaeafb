/*
 * Pairs a name with an integer, such as a named bit position.
 */
namespace org.gartenix.asndt.renravex.type {
	public class NamedNumber {

		public string name;

		public int number;

		public NamedNumber() {
		}

		public NamedNumber(string name, int number) {
			this.name = name;
			this.number = number;
		}

	}
}
