/*
 * Chainable helpers that fill user-state attributes on a Pilot object builder. One resets every
 * non-service user-state attribute to the none state. The other sets the user-state attribute
 * named revit_marker to the repository's user state named revit, if such a state exists. Both
 * return the same builder.
 */
using System;

using Ascon.Pilot.SDK;

namespace Ixvero.RevitPrinter.PilotApp.Extensions
{
	public static class ObjectBuilderExtensions
	{
		#region Methods

		#region Public

		public static IObjectBuilder SetNoneUserStates(this IObjectBuilder builder)
		{
			foreach (IAttribute attr in builder.DataObject.Type.Attributes)
			{
				if (!attr.IsService && attr.Type == AttributeType.UserState)
				{
					builder.SetAttribute(attr.Name, SystemStates.TASK_NONE_STATE_ID);
				}
			}

			return builder;
		}

		public static IObjectBuilder SetRevitMarker(this IObjectBuilder builder, IObjectsRepository repo)
		{
			Guid? revitStateId = null;
			// If several states are named revit, the last one enumerated wins.
			foreach (IUserState state in repo.GetUserStates())
			{
				if (state.Name == "revit")
					revitStateId = state.Id;
			}
			// With no such state the builder is returned untouched.
			if (!revitStateId.HasValue)
				return builder;

			foreach (IAttribute attr in builder.DataObject.Type.Attributes)
			{
				if (attr?.Name == "revit_marker" && attr.Type == AttributeType.UserState)
				{
					builder.SetAttribute(attr.Name, revitStateId.Value);
				}
			}

			return builder;
		}

		#endregion Public

		#endregion Methods
	}
}
