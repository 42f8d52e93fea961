namespace cmmn
{
	using System;
	using System.Runtime.InteropServices;
	/// <summary>
	/// One staircase in unmanaged memory.
	/// </summary>
	[StructLayout(LayoutKind.Explicit)]
	public unsafe struct StairCase
	{
		[FieldOffset(0)] public int nx;
		[FieldOffset(8)] public double dx;
		[FieldOffset(16)] public double*** post;
		[FieldOffset(28)] public int xt1;
		[FieldOffset(32)] public int res;
		[FieldOffset(40)] public int ng;
		[FieldOffset(44)] public int na;
		[FieldOffset(48)] public int nb;
		[FieldOffset(56)] public double* gv;
		[FieldOffset(64)] public double* av;
		[FieldOffset(72)] public double* bv;
		[FieldOffset(88)] public double bas;
	}
	public static unsafe class Module1
	{
		/// <summary>
		/// Staircases of the trials with the patch in the 1st showing and in the 2nd; trialStair is
		/// the one of the current trial.
		/// </summary>
		public static StairCase* firstStair;
		public static StairCase* secondStair;
		public static StairCase* trialStair;
		/// <summary>
		/// The showing (1 or 2) that holds the patch, one entry per trial; trial is the current one.
		/// </summary>
		public static int* patchShowing;
		public static int trial;
		public static Random noiseRandom;
		public static Random orderRandom;
		public static double Noise(Random r)
		{
			return 2.0 * r.NextDouble() - 1.0;
		}
		public static double Uniform(Random r)
		{
			return r.NextDouble();
		}
		/// <summary>
		/// The patch increment of x level i of p, in blue levels.
		/// </summary>
		public static double XValue(StairCase* p, int i)
		{
			return p->dx * (i + 1);
		}
		public static uint GetTickCount()
		{
			return (uint)Environment.TickCount;
		}
	}
}
