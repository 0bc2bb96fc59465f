/*
 * Remembers one selected id with an optional external id and reports whether a given pair matches
 * it, where -1 and null mean nothing is attached.
 */
namespace VelneTra
{
	internal sealed class CurrentSortitionType
	{

		public int LastSelectedId { get; set; }
		public int? ExternalId { get; set; }

		public CurrentSortitionType()
		{
			Reset();
		}

		internal bool Check(int id, int? externalId)
		{
			if (id != LastSelectedId)
				return false;
			// Nullable equality means a null argument matches only a null stored ExternalId, and a
			// value matches only the same value.
			if (ExternalId == externalId)
				return true;
			return false;
		}

		internal void Attach(int id, int? externalId)
		{
			LastSelectedId = id;
			ExternalId = externalId;
		}

		internal void Reset()
		{
			LastSelectedId = -1;
			ExternalId = null;
		}
	}
}
