/*
 * Fills one cart row view from a cart entry description. AdjustCartItemInfo handles single items
 * and AdjustCartSystemInfo handles systems. Each runs a fixed series of static helpers, and each
 * helper reads part of the description and pushes one value through a setter of
 * ICommonCartItemView, ICartItemView or ICartSystemView. The shared helpers are generic over
 * SumCalculations so one body serves both entry kinds. Nothing is kept between calls: input comes
 * from the description, plus AuthorizationManager.accountInfo when the bet hint needs a minimum.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.Text;
using Core.BL.HybridCart;
using Core.BL.Managers;

namespace GUIAndroid.Screens
{
	public class CartItemPresenter
	{
		/// <summary>
		/// Bundles a cart entry with the VIP flag and the currency text used in hints; the
		/// SumCalculations constraint lets the shared helpers read Sum, BetType, Coefficient and
		/// MaximumBet without knowing the concrete entry type.
		/// </summary>
		public class CommonCartItemDescription<TItem>
				where TItem : SumCalculations
		{
			public bool IsVip { get; set; }
			public TItem CartItem { get; set; }
			public string Currency { get; set; }
		}

		/// <summary>
		/// Setters shared by item rows and system rows; every Adjust helper calls at most one of
		/// them.
		/// </summary>
		public interface ICommonCartItemView
		{
			void SetCoefficient(Java.Lang.ICharSequence coefficient);
			void SetSum(string sum);
			void SetBetHint(Java.Lang.ICharSequence hint);
			void SetBetPlaceholder(string placeholder);
			void SetBetTypeTitle(string title);
		}

		public interface ICartItemView : ICommonCartItemView
		{
			void SetMessage(string message, Color color);
			void SetSymbol(string symbol, Color color);
			void SetEventName(string name);
			void SetChampionship(string name);
			void SetEnabled(bool isEnabled);
			void SetIsLive(bool isLive);
			void SetOdinarsOnly(bool isOdinarsOnly);
		}

		public interface ICartSystemView : ICommonCartItemView
		{
			void SetSystemName(string name);
			void SetSystemVariants(string variants);
		}

		/// <summary>
		/// The event helpers here (symbol, event name, championship, enabled, odinars-only, live)
		/// read description.CartItem without null propagation, so this path needs a non-null item,
		/// while AdjustCommonItem and AdjustMessage accept a null one.
		/// </summary>
		public static void AdjustCartItemInfo(Context context, CommonCartItemDescription<HybridCartItem> description, ICartItemView view)
		{
			AdjustCommonItem(description.CartItem, view);
			AdjustCartItemHint(context, description, view);
			AdjustCartItemPlaceholder(context, description, view);
			AdjustCartItemBetTypeTitle(context, description, view);

			AdjustMessage(description, view);
			AdjustSymbol(description, view);
			AdjustEventName(description, view);
			AdjustChampionship(description, view);

			AdjustCommonCompetitor<HybridCartItem>(description, view);

			AdjustEnabled(description, view);
			AdjustOdinarsOnly(description, view);
			AdjustIsLive(description, view);
		}

		/// <summary>
		/// Systems skip every event-specific helper; the name and variant helpers use null
		/// propagation, so a null CartItem passes null or empty text instead of throwing.
		/// </summary>
		public static void AdjustCartSystemInfo(Context context, CommonCartItemDescription<HybridCartSystem> description, ICartSystemView view)
		{
			AdjustCommonItem(description.CartItem, view);
			AdjustCartItemHint(context, description, view);
			AdjustCartItemPlaceholder(context, description, view);
			AdjustCartItemBetTypeTitle(context, description, view);

			AdjustCommonCompetitor<HybridCartSystem>(description, view);

			AdjustSystemVariants(context, description, view);
			AdjustSystemName(description, view);
		}

		static void AdjustSystemVariants(Context context, CommonCartItemDescription<HybridCartSystem> description, ICartSystemView view)
		{
			// A null VariantsCount reaches string.Format as a null argument, which it renders as
			// empty text.
			view.SetSystemVariants(string.Format(Localization.Localization.GetString(null), description.CartItem?.VariantsCount));
		}

		static void AdjustSystemName(CommonCartItemDescription<HybridCartSystem> description, ICartSystemView view)
		{
			view.SetSystemName(description.CartItem?.Name);
		}

		static void AdjustIsLive(CommonCartItemDescription<HybridCartItem> description, ICartItemView view)
		{
			// Any non-zero IsLive counts as live here, while AdjustOdinarsOnly and the minimum-bet
			// choice in AdjustCartItemHint test for exactly 1.
			view.SetIsLive(description.CartItem.IsLive != 0);
		}

		static void AdjustOdinarsOnly(CommonCartItemDescription<HybridCartItem> description, ICartItemView view)
		{
			view.SetOdinarsOnly(description.CartItem.IsOnlyOrdinar == 1);
		}

		/// <summary>
		/// The amount shown follows BetType: Bet shows Sum, Won shows PotentialWin, Bonus shows
		/// Bonus, each with two decimals (12.5 becomes "12.50"). A null item or an unlisted BetType
		/// leaves the empty string, and the view still receives it.
		/// </summary>
		static void AdjustCommonItem(SumCalculations item, ICommonCartItemView view)
		{
			string sum = string.Empty;
			if (item != null)
			{
				switch (item.BetType)
				{
					case BetPamentTypes.Bet:
						{
							sum = string.Format(Localization.Localization.GetString(null), item.Sum?.ToString("F2"));
							break;
						}
					case BetPamentTypes.Won:
						{
							sum = string.Format(Localization.Localization.GetString(null), item.PotentialWin?.ToString("F2"));
							break;
						}
					case BetPamentTypes.Bonus:
						{
							sum = string.Format(Localization.Localization.GetString(null), item.Bonus?.ToString("F2"));
							break;
						}
				}
			}

			view.SetSum(sum);
		}

		static void AdjustEnabled(CommonCartItemDescription<HybridCartItem> description, ICartItemView view)
		{
			// Only eActive enables the row; blocked, inactive and any other status disable it.
			view.SetEnabled(description.CartItem.EventStatus == (int)EventStatuses.eActive);
		}

		/// <summary>
		/// Builds the coefficient text. For a single item flagged as changed, the current
		/// Coefficient c1 is compared with PreviousCoefficientValue c2. A rise (1.70 to 1.85) or a
		/// fall each formats old and new values with its own format string, and equal values show
		/// only the current one. Systems and unflagged items show only the current coefficient.
		/// </summary>
		static void AdjustCommonCompetitor<TItem>(CommonCartItemDescription<TItem> description, ICommonCartItemView view)
				where TItem : SumCalculations
		{
			Java.Lang.ICharSequence coefficient = Html.FromHtml("");

			SumCalculations sumItem = (SumCalculations)description.CartItem;
			HybridCartSystem sys = description.CartItem as HybridCartSystem;
			// With a null item, sumItem?.IsCoefficientChanged is null and null != 0 is true, while
			// sys is also null, so the branch is entered. Inside it both c1 and c2 are null, both
			// lifted comparisons are false, and the last else runs.
			if (sumItem?.IsCoefficientChanged != 0 && sys == null)
			{
				SumCalculations tmp = (SumCalculations)description.CartItem;
				decimal? c1 = tmp?.Coefficient;
				decimal? c2 = tmp?.PreviousCoefficientValue;
				if (c1 > c2)
				{
					coefficient = Html.FromHtml(string.Format(Localization.Localization.GetString(null), tmp?.PreviousCoefficientValue, tmp?.Coefficient));
				}
				else if (c1 < c2)
				{
					coefficient = Html.FromHtml(string.Format(Localization.Localization.GetString(null), tmp?.PreviousCoefficientValue, tmp?.Coefficient));
				}
				else
				{
					coefficient = Html.FromHtml(string.Format(Localization.Localization.GetString(null), tmp?.Coefficient));
				}
			}
			else
			{
				coefficient = Html.FromHtml(string.Format(Localization.Localization.GetString(null), ((SumCalculations)description.CartItem)?.Coefficient));
			}

			view.SetCoefficient(coefficient);
		}

		static void AdjustChampionship(CommonCartItemDescription<HybridCartItem> description, ICartItemView view)
		{
			view.SetChampionship(description.CartItem.ChampName);
		}

		static void AdjustEventName(CommonCartItemDescription<HybridCartItem> description, ICartItemView view)
		{
			view.SetEventName(description.CartItem.EventName);
		}

		static void AdjustSymbol(CommonCartItemDescription<HybridCartItem> description, ICartItemView view)
		{
			// Orange marks a changed symbol (IsSymbolChanged non-zero); otherwise the symbol is
			// black.
			view.SetSymbol(description.CartItem.Symbol, description.CartItem.IsSymbolChanged != 0 ? Color.Orange : Color.Black);
		}

		static void AdjustMessage(CommonCartItemDescription<HybridCartItem> description, ICartItemView view)
		{
			// The colour starts orange, so a null item, a null status or an unlisted status keeps
			// orange. eActive gives black, eBlocked orange and eInactive red.
			long? isStatusChanged = description.CartItem?.EventStatus;
			Color color = Color.Orange;
			if (isStatusChanged != null)
			{
				switch (isStatusChanged)
				{
					case (long)EventStatuses.eActive:
						{
							color = Color.Black;
							break;
						}
					case (long)EventStatuses.eBlocked:
						{
							color = Color.Orange;
							break;
						}
					case (long)EventStatuses.eInactive:
						{
							color = Color.Red;
							break;
						}
				}
			}

			// Both null-propagation steps let a null item or a null message pass null text instead
			// of throwing.
			view.SetMessage(description.CartItem?.Message?.Message, color);
		}

		public static void AdjustCartItemHint<TItem>(Context context, CommonCartItemDescription<TItem> description, ICommonCartItemView view)
				where TItem : SumCalculations
		{
			Java.Lang.ICharSequence hint = Html.FromHtml("");

			SumCalculations sumItem = (SumCalculations)description.CartItem;

			// MaximumBet takes precedence over both the VIP hint and the bet-type hint; the VIP
			// and bet-type branches are reached only when it is zero, negative or the item null (a
			// systems page before its system is picked).
			var isMaximumBet = description.CartItem?.MaximumBet > 0;
			if (isMaximumBet == true)
			{
				hint = Html.FromHtml(string.Format(Localization.Localization.GetString(null), context.GetString(Resource.String.maximum_bet), description.CartItem.MaximumBet, description.Currency));
			}
			else if (description.IsVip)
			{
				hint = Html.FromHtml(context.GetString(Resource.String.enter_bid));
			}
			else
			{
				if (sumItem == null)
				{
					// Returning here skips SetBetHint, so the view keeps whatever hint it already
					// had rather than getting an empty one.
					return;
				}

				switch (sumItem.BetType)
				{
					case BetPamentTypes.Bet:
						{
							// The amount must exceed 0.01 strictly: 0.01 itself or a null Sum (a
							// lifted comparison gives false) shows the minimum-bet hint, and
							// anything larger shows the potential win with two decimals.
							decimal bet = 0.01m;
							if (description.CartItem.Sum > bet)
							{
								hint = Html.FromHtml(string.Format(Localization.Localization.GetString(null), context.GetString(Resource.String.amount_wager), description.CartItem.PotentialWin?.ToString("F2"), description.Currency));
							}
							else
							{
								// The minimum comes from account info. MinBetLive is used only for
								// a HybridCartItem whose IsLive is exactly 1; IsLive 2 or any
								// system uses MinBetLine.
								var accountInfoMinBetLine = (decimal)AuthorizationManager.accountInfo.MinBetLine;
								decimal minBetLine = description.CartItem is HybridCartItem hybridCartItem && hybridCartItem.IsLive == 1 ? AuthorizationManager.accountInfo.MinBetLive : accountInfoMinBetLine;

								hint = Html.FromHtml(string.Format(Localization.Localization.GetString(null), context.GetString(Resource.String.min_bet), minBetLine, description.CartItem.MaximumBet, description.Currency));

							}

							break;
						}
					// Mirrors the Bet case but tests the Bonus amount against the 0.01 threshold.
					case BetPamentTypes.Bonus:
						{
							decimal bet = 0.01m;
							if (description.CartItem.Bonus > bet)
							{
								hint = Html.FromHtml(string.Format(Localization.Localization.GetString(null), context.GetString(Resource.String.amount_wager), description.CartItem.PotentialWin?.ToString("F2"), description.Currency));
							}
							else
							{
								var accountInfoMinBetLineVip = (decimal)AuthorizationManager.accountInfo.MinBetLine;
								decimal minBetLine = description.CartItem is HybridCartItem hybridCartItem && hybridCartItem.IsLive == 1 ? AuthorizationManager.accountInfo.MinBetLive : accountInfoMinBetLineVip;

								hint = Html.FromHtml(string.Format(Localization.Localization.GetString(null), context.GetString(Resource.String.min_bet), minBetLine, description.CartItem.MaximumBet, description.Currency));
							}

							break;
						}

					case BetPamentTypes.Won:
						{
							// A null Sum becomes 0 and so shows the enter-bid text. A Sum of 5
							// shows "5.00" with the min_bet label.
							decimal bet = description.CartItem.Sum ?? default(decimal);
							if (bet > .01m)
							{
								hint = Html.FromHtml(string.Format(Localization.Localization.GetString(null), context.GetString(Resource.String.min_bet), bet.ToString("F2"), description.Currency));
							}
							else
							{
								hint = Html.FromHtml(context.GetString(Resource.String.enter_bid));
							}

							break;
						}
				}
			}

			view.SetBetHint(hint);
		}

		public static void AdjustCartItemPlaceholder<TItem>(Context context, CommonCartItemDescription<TItem> description, ICommonCartItemView view)
				where TItem : SumCalculations
		{
			// Bet and Won share the min_bet text and Bonus uses the bonus text. A null item, a
			// null BetType or another value leaves the placeholder empty.
			string placeholder = string.Empty;

			SumCalculations sumItem = (SumCalculations)description.CartItem;
			if (sumItem != null)
			{
				BetPamentTypes? paymentType = sumItem.BetType;
				if (paymentType.HasValue)
				{
					switch (paymentType.GetValueOrDefault())
					{
						case BetPamentTypes.Bet:
							{
								placeholder = context.GetString(Resource.String.min_bet);
								break;
							}
						case BetPamentTypes.Won:
							{
								placeholder = context.GetString(Resource.String.min_bet);
								break;
							}
						case BetPamentTypes.Bonus:
							{
								placeholder = context.GetString(Resource.String.bonus);
								break;
							}
					}
				}
			}

			view.SetBetPlaceholder(placeholder);
		}

		public static void AdjustCartItemBetTypeTitle<TItem>(Context context, CommonCartItemDescription<TItem> description, ICommonCartItemView view)
			where TItem : SumCalculations
		{
			// Starts from the localized default, which is replaced only for the three known bet
			// types, so a null item or BetType keeps it.
			string title = Localization.Localization.GetString(null);

			SumCalculations sumItem = (SumCalculations)description.CartItem;
			if (sumItem != null)
			{
				BetPamentTypes? paymentType = sumItem.BetType;
				if (paymentType.HasValue)
				{
					switch (paymentType.GetValueOrDefault())
					{
						case BetPamentTypes.Bet:
							{
								title = context.GetString(Resource.String.bet);
								break;
							}
						case BetPamentTypes.Won:
							{
								title = context.GetString(Resource.String.prize);
								break;
							}
						case BetPamentTypes.Bonus:
							{
								title = context.GetString(Resource.String.bonus);
								break;
							}
					}
				}
			}

			view.SetBetTypeTitle(title);
		}
	}
}
