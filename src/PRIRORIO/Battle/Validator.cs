/*
 * Lets observers veto an action. Validate posts a type-specific notification that carries a fresh
 * Validator, and any observer can call Invalidate on it.
 */
using SyleRel.Notifications;

namespace PRIRORIO.Battle
{
	public class Validator
	{
		public bool isValid
		{
			get; private set;
		}

		public Validator()
		{
			isValid = true;
		}

		public void Invalidate()
		{
			isValid = false;
		}
	}

	public static class ValidatorExtensions
	{
		public static bool Validate(this object target)
		{
			var validator = new Validator();
			var n = ActionHelper.ValidateNotification(target.GetType());
			target.PostNotification(n, validator);
			// Returns true unless an observer called Invalidate while the notification was posted.
			return validator.isValid;
		}
	}
}
