/*
 * A plain bag of public settings fields that callers read and change freely. The constructor only
 * fills defaults: every flag is false, ReduceLineMinDots is 64, ReducePolygonMinDots 128,
 * ReduceRadius 0, AngleAlign 5 and SizePresion 0.1.
 */
namespace City.Data {
	
	
	public class SimplifyOption {
		
		public bool DisableReduce;
		
		public int ReduceLineMinDots;
		
		public int ReducePolygonMinDots;
		
		public double ReduceRadius;
		
		public short AngleAlign;
		
		public double SizePresion;
		
		public bool IgnoreLinStyle;
		
		public bool IgnoreRegPat;
		
		public bool IgnoreColor1;
		
		public bool IgnoreColor2;
		
		public bool IgnorePenWidth1;
		
		public bool IgnorePenWidth2;
		
		public SimplifyOption() {
			this.DisableReduce = false;
			this.ReduceLineMinDots = 64;
			this.ReducePolygonMinDots = 128;
			this.ReduceRadius = 0;
			this.AngleAlign = 5;
			this.SizePresion = 0.1;
			this.IgnoreLinStyle = false;
			this.IgnoreRegPat = false;
			this.IgnoreColor1 = false;
			this.IgnoreColor2 = false;
			this.IgnorePenWidth1 = false;
			this.IgnorePenWidth2 = false;
		}
	}
}
