// Stand-in for LibNoise: the Perlin generator (octaves of gradient noise) and its interpolation quality.
using System;

namespace LibNoise.Unity
{
	public enum QualityMode { Low, Medium, High }
}

namespace LibNoise.Unity.Generator
{
	public class Perlin
	{
		static readonly double[] gradients = BuildGradients();

		readonly double frequency;
		readonly double lacunarity;
		readonly double persistence;
		readonly int octaves;
		readonly int seed;
		readonly QualityMode quality;

		public Perlin(double frequency, double lacunarity, double persistence, int octaves, int seed, QualityMode quality)
		{
			this.frequency = frequency;
			this.lacunarity = lacunarity;
			this.persistence = persistence;
			this.octaves = octaves;
			this.seed = seed;
			this.quality = quality;
		}

		// The sum of the octaves: each at lacunarity times the frequency and persistence times the amplitude of the one before.
		// One octave lies within about -1..1.
		public double GetValue(double x, double y, double z)
		{
			double value = 0.0, amplitude = 1.0;
			x *= frequency;
			y *= frequency;
			z *= frequency;
			for (int octave = 0; octave < octaves; octave++)
			{
				value += GradientCoherentNoise(x, y, z, unchecked(seed + octave), quality) * amplitude;
				x *= lacunarity;
				y *= lacunarity;
				z *= lacunarity;
				amplitude *= persistence;
			}
			return value;
		}

		static double GradientCoherentNoise(double x, double y, double z, int seed, QualityMode quality)
		{
			int x0 = (int)Math.Floor(x), y0 = (int)Math.Floor(y), z0 = (int)Math.Floor(z);
			double xs = Ease(x - x0, quality), ys = Ease(y - y0, quality), zs = Ease(z - z0, quality);
			double a = Lerp(GradientNoise(x, y, z, x0, y0, z0, seed), GradientNoise(x, y, z, x0 + 1, y0, z0, seed), xs);
			double b = Lerp(GradientNoise(x, y, z, x0, y0 + 1, z0, seed), GradientNoise(x, y, z, x0 + 1, y0 + 1, z0, seed), xs);
			double c = Lerp(GradientNoise(x, y, z, x0, y0, z0 + 1, seed), GradientNoise(x, y, z, x0 + 1, y0, z0 + 1, seed), xs);
			double d = Lerp(GradientNoise(x, y, z, x0, y0 + 1, z0 + 1, seed), GradientNoise(x, y, z, x0 + 1, y0 + 1, z0 + 1, seed), xs);
			return Lerp(Lerp(a, b, ys), Lerp(c, d, ys), zs);
		}

		// The dot product of the lattice point's pseudo-random unit gradient with the offset from that point, scaled to about -1..1.
		static double GradientNoise(double fx, double fy, double fz, int ix, int iy, int iz, int seed)
		{
			uint h = unchecked((uint)ix * 0x8da6b343u ^ (uint)iy * 0xd8163841u ^ (uint)iz * 0xcb1ab31fu ^ (uint)seed * 0x165667b1u);
			h = unchecked((h ^ (h >> 15)) * 0x2c1b3c6du);
			h = unchecked((h ^ (h >> 12)) * 0x297a2d39u);
			h ^= h >> 15;
			int g = (int)(h & 255) * 3;
			return (gradients[g] * (fx - ix) + gradients[g + 1] * (fy - iy) + gradients[g + 2] * (fz - iz)) * 2.12;
		}

		static double Ease(double t, QualityMode quality)
		{
			switch (quality)
			{
				case QualityMode.Low: return t;
				case QualityMode.Medium: return t * t * (3.0 - 2.0 * t);
				default: return t * t * t * (t * (t * 6.0 - 15.0) + 10.0);
			}
		}

		static double Lerp(double a, double b, double t) { return a + (b - a) * t; }

		// 256 unit vectors spread evenly over the sphere (a golden-angle spiral).
		static double[] BuildGradients()
		{
			var g = new double[256 * 3];
			double golden = Math.PI * (3.0 - Math.Sqrt(5.0));
			for (int i = 0; i < 256; i++)
			{
				double y = 1.0 - (i + 0.5) * 2.0 / 256.0, r = Math.Sqrt(1.0 - y * y), phi = i * golden;
				g[i * 3] = Math.Cos(phi) * r;
				g[i * 3 + 1] = y;
				g[i * 3 + 2] = Math.Sin(phi) * r;
			}
			return g;
		}
	}
}
