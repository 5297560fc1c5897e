/*
 * Signature of handlers receiving progress or completion updates from collection modules.
 */
using SyviTec.Model.EventsSystem.EventArgs;

namespace SyviTec.Model
{
	public delegate void DataExtractionProgressChangedDelegate(object sender, DataExtractionProgressChangedEventArgs args);
}
