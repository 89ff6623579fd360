using System;
using System.Globalization;
using Paratext.SubsystemInterfaces;
using PtxUtils;

namespace Paratext.Terms.Internal
{
	/// <summary>
	/// A wrapper class that hanldes setting and getting zoom factors.
	/// </summary>
	internal class ZoomFactors : IBiblicalTermsZoomFactors
	{
		private readonly BiblicalTermsGridControlMemento zoomMemento;

		/// <summary>
		/// Initializes a new instance of the <see cref="ZoomFactors"/> class.
		/// </summary>
		public ZoomFactors()
		{
			// All zoom properties read and write this shared memento object; changes are only
			// persisted when Save stores it back.
			zoomMemento = Memento.Get<BiblicalTermsGridControlMemento>(typeof(BiblicalTermsGridControlMemento));
		}

		/// <summary>
		/// Gets or sets the language zoom factor.
		/// </summary>
		public float LemmaFactor
		{
			get
			{
				return zoomMemento.LemmaFactor;
			}

			set
			{
				zoomMemento.LemmaFactor = value;
			}
		}

		/// <summary>
		/// Gets or sets the category zoom factor.
		/// </summary>
		public float CategoryFactor
		{
			get
			{
				return zoomMemento.CategoryFactor;
			}

			set
			{
				zoomMemento.CategoryFactor = value;
			}
		}

		/// <summary>
		/// Gets or sets the gloss zoom factor.
		/// </summary>
		public float GlossFactor
		{
			get
			{
				return zoomMemento.GlossFactor;
			}

			set
			{
				zoomMemento.GlossFactor = value;
			}
		}

		/// <summary>
		/// Gets or sets the rendering zoom factor.
		/// </summary>
		public float RenderingFactor
		{
			get
			{
				return zoomMemento.RenderingFactor;
			}

			set
			{
				zoomMemento.RenderingFactor = value;
			}
		}

		/// <summary>
		/// Saves the settings.
		/// </summary>
		public void Save()
		{
			// The memento must be stored before the change notification, so listeners that reload
			// settings see the new factors.
			Memento.Set(typeof(BiblicalTermsGridControlMemento), zoomMemento);
			BiblicalTermsAccess.OnDisplaySettingsChanged();
		}

		/// <summary>
		/// Sets the additional gloss factor.
		/// </summary>
		public void SetAdditionalGlossFactor(string langId, float zoomFactor)
		{
			if (String.IsNullOrWhiteSpace(langId))
			{
				throw new ArgumentException("LangID can not be null or empty", "langId");
			}

			// Stored as an invariant-culture string so a decimal comma in the user's locale cannot
			// break parsing; for example, 1.5 is always written as "1.5".
			zoomMemento.AdditionalGlossFactors[langId] = zoomFactor.ToString(CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Gets the additional gloss factor.
		/// </summary>
		public float GetAdditionalGlossFactor(string langId)
		{
			if (String.IsNullOrWhiteSpace(langId))
			{
				throw new ArgumentException("LangID can not be null or empty", "langId");
			}

			string factorStr;
			float zoomFactor;
			// Falls back to 1.0 (no zoom) when the language has no entry or its stored text is not
			// a valid float.
			return zoomMemento.AdditionalGlossFactors.TryGetValue(langId, out factorStr) &&
				float.TryParse(factorStr, NumberStyles.Float, CultureInfo.InvariantCulture, out zoomFactor) ?
				zoomFactor : 1.0f;
		}
	}
}
