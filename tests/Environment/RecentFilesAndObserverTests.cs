/*
 * Checks the recent files list against its capacity, case-insensitive duplicates and blank names,
 * and the observer collection's duplicate registration and removal while enumerating.
 */
using GalraLio.Environment;
using Xunit;

namespace ModelDesigner.Tests.Environment {

	public class RecentFilesAndObserverTests {

		[Fact]
		public void RecentFilesMoveToFrontIgnoringCaseWithinCapacity() {
			RecentFilesManager recent = new RecentFilesManager(3);
			int modified = 0;
			recent.Modified += delegate { modified++; };
			recent.Add("a.kvtmodel");
			recent.Add("b.kvtmodel");
			recent.Add("c.kvtmodel");
			// A.KVTMODEL matches a.kvtmodel ignoring case, so the old entry goes and the new
			// spelling moves to the front.
			recent.Add("A.KVTMODEL");
			Assert.Equal(new[] { "A.KVTMODEL", "c.kvtmodel", "b.kvtmodel" }, recent.GetFileNames());

			// At capacity 3 the oldest, b, falls off.
			recent.Add("d.kvtmodel");
			Assert.Equal(new[] { "d.kvtmodel", "A.KVTMODEL", "c.kvtmodel" }, recent.GetFileNames());

			recent.Add("  ");
			recent.Remove("C.kvtmodel");
			Assert.Equal(new[] { "d.kvtmodel", "A.KVTMODEL" }, recent.GetFileNames());
			// Six Modified events: five adds and the remove, so the blank add raised none.
			Assert.Equal(6, modified);
		}

		[Fact]
		public void ObserversRegisterOnceAndMayUnregisterWhileEnumerating() {
			ObserverCollection<string> observers = new ObserverCollection<string>();
			observers.Register("x");
			observers.Register("y");
			observers.Register("x");
			// Unregistering inside the loop over GetObservers is expected to work.
			foreach (string observer in observers.GetObservers()) observers.Unregister(observer);
			observers.Register("z");
			Assert.Equal(new[] { "z" }, observers.GetObservers());
		}

	}

}
