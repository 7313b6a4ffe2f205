namespace GalraLio.Karvonite.Modeling {
	/// <summary>
	/// How members are shown on diagrams.
	/// </summary>
	public enum MemberDisplayFormat {
		NameOnly,
		NameAndType
	}
}
