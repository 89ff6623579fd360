namespace Paratext.Terms
{
	/// <summary>
	/// The zoom factors of the columns of the biblical terms grids (lemma, category, gloss, renderings and
	/// additional gloss languages), shared by all terms windows.
	/// </summary>
	internal interface IBiblicalTermsZoomFactors
	{
		float LemmaFactor { get; set; }
		float CategoryFactor { get; set; }
		float GlossFactor { get; set; }
		float RenderingFactor { get; set; }

		/// <summary>Stores the factors and tells the open windows they changed.</summary>
		void Save();

		void SetAdditionalGlossFactor(string langId, float zoomFactor);
		float GetAdditionalGlossFactor(string langId);
	}
}
