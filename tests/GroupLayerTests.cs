/*
 * Builds layer trees in memory and checks two things. Leaves yields only map layers, depth first
 * in insertion order, and passes over groups, including empty ones. Replacing a child through the
 * indexer moves Parent from the old layer to the new one.
 */
using System.Collections.Generic;
using City.Common;
using Xunit;

public unsafe class GroupLayerTests
{
	[Fact]
	public void LeavesWalksNestedGroupsDepthFirst()
	{
		// root: A, G1[B, G2[C, D], E], F, G3[], G4[G5[H]]
		using (GroupLayer root = new GroupLayer("root"))
		{
			root.Add(new MapLayer("A.txt"));
			GroupLayer g1 = root.AddGroup("G1");
			g1.Add(new MapLayer("B.txt"));
			GroupLayer g2 = g1.AddGroup("G2");
			g2.Add(new MapLayer("C.txt"));
			g2.Add(new MapLayer("D.txt"));
			g1.Add(new MapLayer("E.txt"));
			root.Add(new MapLayer("F.txt"));
			root.AddGroup("G3");
			// G3 adds no leaf and H sits two groups deep, so the expected list goes straight from
			// F to H.
			root.AddGroup("G4").AddGroup("G5").Add(new MapLayer("H.txt"));

			List<string> names = new List<string>();
			foreach (MapLayer leaf in root.Leaves)
				names.Add(leaf.Name);

			Assert.Equal(new[] { "A", "B", "C", "D", "E", "F", "H" }, names);
			Assert.Same(g2, root.FindGroup("G1").FindGroup("G2"));
		}
	}

	[Fact]
	public void SettingAChildByIndexDetachesTheOldOneAndAdoptsTheNewOne()
	{
		using (GroupLayer root = new GroupLayer("root"))
		using (MapLayer a = new MapLayer("A.txt"))
		{
			MapLayer b = new MapLayer("B.txt");
			root.Add(a);
			root[0] = b;
			Assert.Null(a.Parent);
			Assert.Same(root, b.Parent);
		}
	}
}
