/// <summary>
/// Parses a dotted version string into major, minor and patch, with any missing part set to 0, so
/// "2.1" becomes 2.1.0. int.Parse throws on a non-numeric part such as "2-beta" in "1.2-beta", and
/// on an empty string. The &gt; and &lt; operators compare major first, then minor, then patch, so
/// 1.10.0 is greater than 1.9.5 and equal versions make both operators false.
/// </summary>
public struct Version {
	public int major, minor, patch;

	public Version(string versionString) {
		var split = versionString.Split('.');
		if (split.Length > 0) {
			this.major = int.Parse(split[0]);
		} else {
			this.major = 0;
		}

		if (split.Length > 1) {
			this.minor = int.Parse(split[1]);
		} else {
			this.minor = 0;
		}

		if (split.Length > 2) {
			this.patch = int.Parse(split[2]);
		} else {
			this.patch = 0;
		}
	}

	public static bool operator > (Version t1, Version t2) {
		if (t1.major != t2.major) {
			return t1.major > t2.major;
		}
		else if (t1.minor != t2.minor) {
			return t1.minor > t2.minor;
		}
		return t1.patch > t2.patch;
	}

	public static bool operator < (Version t1, Version t2) {
		if (t1.major != t2.major) {
			return t1.major < t2.major;
		}
		else if (t1.minor != t2.minor) {
			return t1.minor < t2.minor;
		}
		return t1.patch < t2.patch;
	}
}
