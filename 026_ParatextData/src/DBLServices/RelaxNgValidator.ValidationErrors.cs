using System.Collections.Generic;
using System.Linq;
using PtxUtils;

namespace Paratext.Data.DBLServices
{
	public partial class RelaxNgValidator
	{
		/// <summary>The errors of the last validation, each with the node it was found at</summary>
		public List<ValidationError> ValidationErrors =>
			ErrorMessages.Select((message, i) => new ValidationError(message, ErrorNodes[i])).ToList();
	}
}
