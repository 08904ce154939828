/*
 * Connects the game to the platform in-app purchase store: it listens to the store's purchase
 * events, checks the configured Android product list against the store, runs purchases as timed
 * action sequences, and sends each received consumable receipt to the game server for validation
 * before granting it. StartUp subscribes the handlers, queries store items and starts product
 * validation; BeginIAPs then opens purchasing once validation has settled. BuyIAP adds a
 * Transaction that the store handlers move out of PROCESSING, and the purchase sequence waits for
 * that change. Server validation either grants the item and finalizes the transaction, or
 * schedules a timed retry. Restart and ShutDown cancel all pending sequences, waits and
 * transactions.
 */
using AJavaTools;
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.AOps;
using Zenmetor.ContractKiller3.Game;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Model;
using zenmetor.Gluon;
using Zenmetor.IAP;
using Zenmetor.PlayHavenInterface;
using Zenmetor.Plugins.AAmazon;
using Zenmetor.Plugins.AInAppPurchase;
using Zenmetor.Plugins.AStats;
using Zenmetor.Plugins.ASocial;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using UnityEngine;
using Parameters = Zenmetor.ContractKiller3.Game.Server.Cmd_IAPValidateGVS.Request.Parameters;

namespace Services
{
	public class IAPs : Service
	{
		public class Logger : LoggerSingleton<global::Services.IAPs.Logger>
		{
			public Logger()
			{
				// Names this logger's output channel, so each IAPs logger instance writes under
				// the same shared name.
				LoggerSingleton<global::Services.IAPs.Logger>.SetLoggerName("GlobalLogger.IAPs");
			}
		}

		/// <summary>
		/// Purchase availability: BeginIAPs sets OPENING, and OPENED only after product validation
		/// succeeds; the store handlers and BuyIAP act only when OPENED.
		/// </summary>
		public enum IAPsState
		{
			CLOSED,
			OPENING,
			OPENED
		}

		/// <summary>
		/// The member order is relied on: BeginIAPs waits for a value greater than STARTED, meaning
		/// SUCCESSED or FAILED.
		/// </summary>
		private enum IAPsValiding
		{
			NONE,
			STARTED,
			SUCCESSED,
			FAILED
		}

		/// <summary>
		/// One purchase in flight, shared between BuyIAP's sequence, which polls state, and the
		/// store event handlers, which set it.
		/// </summary>
		private class Transaction
		{
			public enum State
			{
				/// <summary>
				/// First member, so a new Transaction starts as PROCESSING until a store handler
				/// changes it.
				/// </summary>
				PROCESSING,
				COMPLETE,
				CANCELED,
				FAILED
			}

			public IAPs.Transaction.State state;

			public string productId;

			public string transactionId;

			public string result_receipt;

			public int result_errorCode;

			public string result_errorMessage;
		}

		public class SaleState
		{
			/// <summary>
			/// Store price of the product, set only when it differs from the configured default
			/// price.
			/// </summary>
			public float salePrice;
		}

		public IAPs.IAPsState iapsState;

		/// <summary>
		/// Progress of checking the configured products with the store; it is reset only when
		/// validation starts again after NONE or FAILED.
		/// </summary>
		private IAPs.IAPsValiding validationState;

		/// <summary>
		/// Product ids of every Android IAP in the game reference, captured when validation starts.
		/// </summary>
		private List<string> productsInConfig = new List<string>();

		/// <summary>
		/// Purchases started by BuyIAP; an entry is removed once its sequence sees a final state,
		/// or all at once by Restart.
		/// </summary>
		private List<IAPs.Transaction> activeTransactions = new List<IAPs.Transaction>();

		/// <summary>
		/// Consumable SKUs whose receipts are awaiting a server response; OnReceiptReceived skips a
		/// SKU listed here, so a repeated receipt is not sent for validation twice.
		/// </summary>
		private List<string> productsBeingValidatedOnServer = new List<string>();

		/// <summary>
		/// Pending retry delays for server validation; each removes itself when it ends and Restart
		/// cancels the rest.
		/// </summary>
		private List<WaitForSecondsOperation> waitActions = new List<WaitForSecondsOperation>();

		private GameAction buyIAPOperationSequence;

		private GameAction beginIAPsOperationSequence;

		/// <summary>
		/// Static, so every IAPs instance shares one store object and its validated product list.
		/// </summary>
		private static IIAP _iap = new IAPDummy();

		/// <summary>
		/// SKU to display price text, rebuilt from each successful store item query.
		/// </summary>
		private Dictionary<string, string> _itemsRecieved = new Dictionary<string, string>();

		private Dictionary<string, string> _currencyItemsRecieved = new Dictionary<string, string>();

		/// <summary>
		/// Only SKUs whose store entry carries a numeric price appear here, so it can hold fewer
		/// keys than the two maps above.
		/// </summary>
		private Dictionary<string, decimal> _currencyRecievedItemsPriceValues = new Dictionary<string, decimal>();

		private Action OnRestoreFinished;

		/// <summary>
		/// Raised with the command that validates a received receipt on the server, once it is queued.
		/// </summary>
		public event Action<Cmd> ValidationQueued;

		/// <summary>
		/// Product id selector, built on first use and reused by later ValidateProducts calls.
		/// </summary>
		[CompilerGenerated]
		private static Func<IAPRef, string> cmb;

		/// <summary>
		/// Product identifier selector for validated products, built once and reused.
		/// </summary>
		[CompilerGenerated]
		private static Func<IIAPProduct, string> cmc;

		public IIAP IAP
		{
			get
			{
				return global::Services.IAPs._iap;
			}
		}

		/// <summary>
		/// Confirms the store receipt saved for this SKU by OnReceiptReceived, then forgets it so
		/// it is not confirmed twice; with no saved receipt nothing happens.
		/// </summary>
		public void ConfirmAndroidReceipt(string sku)
		{
			ReceiptReceivedEventArgs receiptReceivedEventArgs = null;
			Env.androidreceipt.TryGetValue(sku, out receiptReceivedEventArgs);
			if (receiptReceivedEventArgs != null)
			{
				ADebug.Log("DDD: ConfirmAndroidReceipt " + sku);
				receiptReceivedEventArgs.Receipt.Confirm();
				Env.androidreceipt.Remove(sku);
			}
		}

		/// <summary>
		/// Handles every receipt the store reports: consumables go to server validation and
		/// complete a matching purchase, subscriptions are registered and confirmed at once.
		/// </summary>
		public void OnReceiptReceived(object sender, ReceiptReceivedEventArgs e)
		{
			Receipt receipt = e.Receipt;
			string sku = receipt.Sku;
			ItemType type = receipt.Type;
			// Saved before any early return, so a receipt that is ignored now can still be
			// confirmed later through ConfirmAndroidReceipt.
			Env.androidreceipt[sku] = e;
			// Receipts from a user action are always processed; receipts from any other origin are
			// processed only while purchasing is OPENED.
			if (e.ResponseOrigin != ResponseOrigin.User && this.iapsState != IAPs.IAPsState.OPENED)
			{
				return;
			}
			// Type is a flag set, so any receipt carrying the Consumable flag takes this branch.
			if ((type & ItemType.Consumable) != (ItemType)0)
			{
				// Matching compares ids exactly, and BuyIAP stores lowercase ids, so only a
				// lowercase SKU completes a pending purchase.
				IAPs.Transaction transaction = this.FindActiveTransactionForProduct(sku);
				if (transaction != null)
				{
					transaction.state = IAPs.Transaction.State.COMPLETE;
					transaction.result_receipt = this.CreatePendingReceiptInfo(receipt);
					transaction.transactionId = receipt.Token;
				}
				if (!this.productsBeingValidatedOnServer.Contains(sku))
				{
					// A consumable SKU containing "milla" is not sent for validation when the
					// inventory already holds that body skin.
					if (sku.ToLower().Contains("milla") && Env.play.rules.gameState.Inventory.HasBodySkin("miladonna_player_body_skin"))
					{
						return;
					}
					this.ValidateOnServerAndGrantIAP(sku, receipt.Token, this.CreatePendingReceiptInfo(receipt), e);
				}
			}
			else if (type == ItemType.Subscription)
			{
				// Doubled braces are escapes in string.Format; the result is a JSON object with
				// nonce -100 and an orders array holding the receipt data.
				string value = string.Format("{{\"nonce\":-100, \"orders\":[{0}]}}", receipt.Data);
				GWalletHelper.Subscribe(value, AInAppPurchase.UserId);
				// Only receipts not from a user action refresh the bank, are marked as processing
				// and are tracked as revenue here.
				if (e.ResponseOrigin != ResponseOrigin.User)
				{
					Env.refreshBank = true;
					GWH_Wrapper.Instance.processingSub.Add(sku);
					this.TrackSubscriptionPurchase(sku, receipt.Token);
					ADebug.Log("DDD: IAP finish");
				}
				receipt.Confirm();
			}
			else
			{
				string message = string.Format("Unexpected item type (sku={0}, type={1})", sku, receipt.Type);
				UnityEngine.Debug.LogError(message);
			}
		}

		/// <summary>
		/// Marks the matching pending purchase FAILED so BuyIAP's sequence reports the failure;
		/// ignored when closed or when no purchase matches.
		/// </summary>
		public void OnPurchaseFailed(object sender, ReceiptReceivedEventArgs e)
		{
			if (this.iapsState != IAPs.IAPsState.OPENED)
			{
				return;
			}
			IAPs.Transaction transaction = this.FindActiveTransactionForProduct(e.Sku);
			if (transaction == null)
			{
				return;
			}
			transaction.state = IAPs.Transaction.State.FAILED;
		}

		/// <summary>
		/// Same as OnPurchaseFailed, but the purchase ends as CANCELED.
		/// </summary>
		public void OnPurchaseCancelled(object sender, ReceiptReceivedEventArgs e)
		{
			if (this.iapsState != IAPs.IAPsState.OPENED)
			{
				return;
			}
			IAPs.Transaction transaction = this.FindActiveTransactionForProduct(e.Sku);
			if (transaction == null)
			{
				return;
			}
			transaction.state = IAPs.Transaction.State.CANCELED;
		}

		/// <summary>
		/// Encodes the receipt data as ASCII bytes in Base64; for example the data "ab" gives bytes
		/// 97 and 98 and the result "YWI=". Non-ASCII characters are encoded as '?'.
		/// </summary>
		private string CreatePendingReceiptInfo(Receipt receipt)
		{
			string result = string.Empty;
			ADebug.Log("Receipt received");
			byte[] bytes = Encoding.ASCII.GetBytes(receipt.Data);
			result = Convert.ToBase64String(bytes);
			return result;
		}

		public Dictionary<string, string> ItemsRecieved
		{
			get
			{
				return this._itemsRecieved;
			}
		}

		/// <summary>
		/// On an OK response all three lookup maps are cleared and refilled; any other status keeps
		/// the previous contents. Dictionary.Add throws if one response lists the same SKU twice.
		/// </summary>
		public void OnStoreItemsReceived(object sender, StoreItemsReceivedEventArgs e)
		{
			UnityEngine.Debug.Log("DDD: OnStoreItemsReceived");
			if (e.Status == ResponseStatus.OK)
			{
				this._itemsRecieved.Clear();
				this._currencyItemsRecieved.Clear();
				this._currencyRecievedItemsPriceValues.Clear();
				IList<ItemDescription> items = e.Items;
				foreach (ItemDescription current in items)
				{
					this._itemsRecieved.Add(current.Sku, current.Price);
					this._currencyItemsRecieved.Add(current.Sku, current.CurrencyCode);
					if (current.PriceValue.HasValue)
					{
						this._currencyRecievedItemsPriceValues.Add(current.Sku, current.PriceValue.Value);
					}
				}
			}
		}

		/// <summary>
		/// Event subscription comes before the store query and validation, so their results are not
		/// missed.
		/// </summary>
		public override void StartUp()
		{
			base.StartUp();
			AInAppPurchase.ReceiptReceived += new EventHandler<ReceiptReceivedEventArgs>(this.OnReceiptReceived);
			AInAppPurchase.PurchaseFailed += new EventHandler<ReceiptReceivedEventArgs>(this.OnPurchaseFailed);
			AInAppPurchase.PurchaseCancelled += new EventHandler<ReceiptReceivedEventArgs>(this.OnPurchaseCancelled);
			AInAppPurchase.StoreItemsReceived += new EventHandler<StoreItemsReceivedEventArgs>(this.OnStoreItemsReceived);
			global::Services.IAPs._iap.onProductsValidated += new Action<bool>(this.Handle_IAPProductsValidationResult);
			AIAP_Wrapper.Instance.QueryStoreItems();
			this.ValidateProducts();
		}

		public override void ShutDown()
		{
			// Restart runs first so pending sequences and waits are cancelled before the handlers
			// are detached.
			this.Restart();
			// The store's events and the store outlive this service: a restarted game must not answer them twice.
			AInAppPurchase.ReceiptReceived -= new EventHandler<ReceiptReceivedEventArgs>(this.OnReceiptReceived);
			AInAppPurchase.PurchaseFailed -= new EventHandler<ReceiptReceivedEventArgs>(this.OnPurchaseFailed);
			AInAppPurchase.PurchaseCancelled -= new EventHandler<ReceiptReceivedEventArgs>(this.OnPurchaseCancelled);
			AInAppPurchase.StoreItemsReceived -= new EventHandler<StoreItemsReceivedEventArgs>(this.OnStoreItemsReceived);
			global::Services.IAPs._iap.onProductsValidated -= new Action<bool>(this.Handle_IAPProductsValidationResult);
			base.ShutDown();
		}

		/// <summary>
		/// Starts a store check only from NONE or FAILED; a call while STARTED or after SUCCESSED
		/// does nothing, so repeated BeginIAPs calls do not re-query.
		/// </summary>
		private void ValidateProducts()
		{
			if (this.validationState == IAPs.IAPsValiding.NONE || this.validationState == IAPs.IAPsValiding.FAILED)
			{
				this.validationState = IAPs.IAPsValiding.STARTED;
				// Android product ids are used whatever the build's store.
				List<IAPRef> iapRefs = RefUtils.FindAllIAPRefsByPlatform(Env.play.reference, PlatformType.ANDROID);
				if (cmb == null)
				{
					cmb = new Func<IAPRef, string>(iap => 
                    {
						return iap.Get_product_id();
					});
				}
                productsInConfig = Enumerable.ToList<string>(Enumerable.Select<IAPRef, string>(iapRefs, cmb));
				global::Services.IAPs._iap.ValidateProducts(this.productsInConfig.ToArray());
			}
		}

		/// <summary>
		/// The listChanged flag is not read; every result from the store object counts as a
		/// successful validation.
		/// </summary>
		private void Handle_IAPProductsValidationResult(bool listChanged)
		{
			ADebug.Log("DDD: IAPs.Handle_IAPProductsValidationResult");
			this.Handle_IAPProductsValidationSucessfull();
		}

		private void Handle_IAPProductsValidationFailed(string errMsg, int errCode)
		{
			this.Handle_IAPProductsValidationFailed();
		}

		private void Handle_IAPProductsValidationFailed()
		{
			this.validationState = IAPs.IAPsValiding.FAILED;
		}

		/// <summary>
		/// Computes which configured products the store did not validate; the result leaves the
		/// state SUCCESSED either way.
		/// </summary>
		private void Handle_IAPProductsValidationSucessfull()
		{
			this.validationState = IAPs.IAPsValiding.SUCCESSED;
			if (cmc == null)
			{
				cmc = new Func<IIAPProduct, string>(iap => {
					return iap.productIdentifier;
				});
			}
			IEnumerable<string> validatedIds = Enumerable.Select<IIAPProduct, string>(global::Services.IAPs._iap.GetValidatedProducts(), cmc);
			List<string> list = Enumerable.ToList<string>(Enumerable.Except<string>(this.productsInConfig, validatedIds));
			if (list.Count > 0)
			{
			}
		}

		/// <summary>
		/// Calling again terminates the previous opening sequence first. The sequence validates
		/// products, waits until validation is SUCCESSED or FAILED, opens purchasing on success,
		/// pauses 0.1 s of real time, then calls exactly one of the two callbacks.
		/// </summary>
		public void BeginIAPs(Action onIAPsReady, Action onIAPsFailed)
		{
			if (this.beginIAPsOperationSequence != null)
			{
				this.beginIAPsOperationSequence.Terminate();
			}
			this.iapsState = IAPs.IAPsState.OPENING;
			this.beginIAPsOperationSequence = new ActionSequence(new GameAction[]
			{
				new ActionCall(new Action(this.ValidateProducts)),
				new ActionTrigger(() => {
					return this.validationState > IAPs.IAPsValiding.STARTED;
				}),
				new ActionCall(delegate
				{
					// Checked against OPENING so that processing starts only if nothing has moved
					// the state since this call began.
					if (this.validationState == IAPs.IAPsValiding.SUCCESSED && this.iapsState == IAPs.IAPsState.OPENING)
					{
						this.iapsState = IAPs.IAPsState.OPENED;
						global::Services.IAPs._iap.StartProcessing();
					}
				}),
				new ActionDelayRealtimeSec(0.1f),
				new ActionCall(delegate
				{
					if (this.validationState == IAPs.IAPsValiding.SUCCESSED)
					{
						LangUtils.InvokeEvent(onIAPsReady);
					}
					else
					{
						// On failure the state returns to CLOSED before the failure callback runs.
						this.iapsState = IAPs.IAPsState.CLOSED;
						LangUtils.InvokeEvent(onIAPsFailed);
					}
				})
			});
			this.beginIAPsOperationSequence.Start();
		}

		/// <summary>
		/// Stops both sequences without changing iapsState or the pending transactions; Restart
		/// clears those.
		/// </summary>
		public void EndIAPs()
		{
			if (this.beginIAPsOperationSequence != null)
			{
				this.beginIAPsOperationSequence.Terminate();
			}
			if (this.buyIAPOperationSequence != null)
			{
				this.buyIAPOperationSequence.Terminate();
			}
		}

		/// <summary>
		/// Builds the GVS request body; for a product the store did not validate it returns an
		/// empty data object.
		/// </summary>
		private Parameters.GVS2ValidationData GetValidationData(string productId, string transactionId, string receipt)
		{
			IIAPProduct validatedProduct = this.IAP.GetValidatedProduct(productId);
			if (validatedProduct == null)
			{
				return new Parameters.GVS2ValidationData();
			}
			string payload = string.Empty;
			payload = receipt;
			string store = string.Empty;
			store = "googleplay";
			if (Properties.IsBuildAmazon())
			{
				store = "amazon";
			}
			Parameters.GVS2Identifier identifier = new Parameters.GVS2Identifier
			{
				deviceAttribute = new Parameters.GVS2Attribute
				{
					type = "IDFA",
					value = Kontagent.GetDeviceId()
				},
				userAttribute = new Parameters.GVS2Attribute
				{
					type = "PlayerID",
					value = Gluon.Instance.playerInfo.playerId
				}
			};
			double num;
			string currencyCode;
			// Amazon builds take price and currency from the validated product; other builds use
			// the store item maps, which give -1 and an empty string when the SKU is missing.
			if (Properties.IsBuildAmazon())
			{
				num = (double)validatedProduct.price;
				currencyCode = validatedProduct.currencyCode;
			}
			else
			{
				num = this.GetPriceValueByProductId(productId);
				currencyCode = this.GetCurrencyCodeByProductId(productId);
			}
			Parameters.GVS2AnalyticsData analyticsData = new Parameters.GVS2AnalyticsData
			{
				localCurrencyAmount = num,
				localCurrencyCode = currencyCode
			};
			return new Parameters.GVS2ValidationData
			{
				store = store,
				payload = payload,
				analyticsData = analyticsData,
				identifier = identifier
			};
		}

		private IAPs.Transaction FindActiveTransactionForProduct(string productId)
		{
			IAPs.Transaction transaction = this.activeTransactions.FirstOrDefault((IAPs.Transaction t) => {
				return t.productId == productId;
			});
			return transaction;
		}

		/// <summary>
		/// The same callback is used for success and failure, so the caller continues either way.
		/// </summary>
		public void RestoreLostTransactionsIfAny(Action action)
		{
			this.BeginIAPs(action, action);
		}

		/// <summary>
		/// Only while OPENED; otherwise the call returns without storing OnFinish.
		/// </summary>
		public void RestoreDurable(Action OnFinish)
		{
			if (this.iapsState != IAPs.IAPsState.OPENED)
			{
				return;
			}
			this.OnRestoreFinished = OnFinish;
			global::Services.IAPs._iap.RestoreCompletedTransactions();
		}

		/// <summary>
		/// Throws unless purchasing is OPENED, after terminating any earlier purchase sequence. The
		/// sequence waits 1 s of real time, requests a consumable purchase with the lowercase id,
		/// waits until a store handler sets a final state, then removes the transaction and calls
		/// the matching callback.
		/// </summary>
		public void BuyIAP(IAPRef iap, Action onIAPComplete, Action onIAPCanceled, Action<int, string> onIAPTransactionFailed)
		{
			if (this.buyIAPOperationSequence != null)
			{
				this.buyIAPOperationSequence.Terminate();
			}
			if (this.iapsState != IAPs.IAPsState.OPENED)
			{
				throw new Exception("IAPS: Cannot process iaps purchase in illegal IAPs state.");
			}
			string productId = iap.Get_product_id();
			IAPs.Transaction newActiveTransaction = new IAPs.Transaction
			{
				productId = productId.ToLower()
			};
			this.activeTransactions.Add(newActiveTransaction);
			this.buyIAPOperationSequence = new ActionSequence(new GameAction[]
			{
				new ActionDelayRealtimeSec(1f),
				new ActionCall(delegate
				{
					AInAppPurchase.RequestPurchase(productId.ToLower(), ItemType.Consumable, null);
				}),
				new ActionTrigger(() => {
					// PROCESSING is the only state that keeps the sequence waiting.
					return newActiveTransaction.state == IAPs.Transaction.State.COMPLETE || newActiveTransaction.state == IAPs.Transaction.State.FAILED || newActiveTransaction.state == IAPs.Transaction.State.CANCELED;
				}),
				new ActionCall(delegate
				{
					switch (newActiveTransaction.state)
					{
					case IAPs.Transaction.State.COMPLETE:
						this.activeTransactions.Remove(newActiveTransaction);
						LangUtils.InvokeEvent(onIAPComplete);
						break;
					case IAPs.Transaction.State.CANCELED:
						this.activeTransactions.Remove(newActiveTransaction);
						LangUtils.InvokeEvent(onIAPCanceled);
						Env.playhaven.IAPCanceled();
						break;
					case IAPs.Transaction.State.FAILED:
						this.activeTransactions.Remove(newActiveTransaction);
						// Error code and message come from the transaction's result fields.
						LangUtils.InvokeEvent<int, string>(onIAPTransactionFailed, newActiveTransaction.result_errorCode, newActiveTransaction.result_errorMessage);
						break;
					}
				})
			});
			this.buyIAPOperationSequence.Start();
		}

		/// <summary>
		/// Sends the receipt to the server through GVS or the older command, depending on
		/// UseGVSValidation, and raises ValidationQueued with the queued command. A SKU with no
		/// Android IAP reference is reported to tracking as an error and not validated.
		/// </summary>
		private void ValidateOnServerAndGrantIAP(string productId, string transactionId, string receipt, ReceiptReceivedEventArgs androidReceipt = null)
		{
			IAPRef iapRef = RefUtils.FindIAPRefByPlatform(Env.play.reference, productId, PlatformType.ANDROID);
			if (iapRef != null)
			{
				// Listed before sending so that a repeated receipt for this SKU is skipped until
				// FinalizeServerValidationForProduct removes it.
				this.productsBeingValidatedOnServer.Add(productId);
				Cmd validation;
				if (this.UseGVSValidation())
				{
					validation = Env.cgs.SendCmd_IAPValidateGVS(new Parameters
					{
						data = this.GetValidationData(productId, transactionId, receipt),
						productId = productId
					}, productId, delegate(IAPResponse response)
					{
						this.ProcessIAPResponse(response, iapRef, productId, transactionId, receipt, null);
					});
				}
				else
					validation = Env.cgs.SendCmd_validateIAP(new Zenmetor.ContractKiller3.Game.Server.Cmd_validateIAP.Request.Parameters
					{
						platform = PlatformType.ANDROID,
						data = new Zenmetor.ContractKiller3.Game.Server.Cmd_validateIAP.Request.Parameters.GluonValidationData
						{
							productId = productId,
		                    receipt = receipt
						}
					}, delegate(IAPResponse response)
					{
						this.ProcessIAPResponse(response, iapRef, productId, transactionId, receipt, null);
					});
				LangUtils.InvokeEvent(this.ValidationQueued, validation);
			}
			else
			{
				Env.playhaven.SendIapTrackingRequest(productId, PurchaseResult.Error);
			}
		}

		/// <summary>
		/// Grants the purchase when the server says to finalize, or always on non-Google builds;
		/// otherwise retries validation after the server's resend delay.
		/// </summary>
		public void ProcessIAPResponse(IAPResponse response, IAPRef iap, string productId, string transactionId, string receipt, ReceiptReceivedEventArgs androidReceipt = null)
		{
			if (response.shouldFinalize || !Properties.IsBuildGoogle())
			{
				this.ConfirmAndroidReceipt(productId);
				string currency;
				// Currency comes from the last store item query and stays null if that query did
				// not list the SKU.
				this._currencyItemsRecieved.TryGetValue(productId, out currency);
				// Revenue is tracked from the configured default price, not the store price.
				Zenmetor.Plugins.AStats.Adjust.TrackRevenueInUsd(Convert.ToDecimal(iap.Get_default_price()));
				double valueToSum = Convert.ToDouble(iap.Get_default_price().ToString());
				Facebook.LogPurchase(valueToSum, currency);
				Analytics.IAPContext context = new Analytics.IAPContext
				{
					iap = iap,
					origin = Analytics.IAPContext.Origin.STORE,
					transactionId = transactionId
				};
				Env.play.EndValidationIAP(iap, context);
				Env.play.AddPurchaisedIAP(iap);
				this.FinalizeServerValidationForProduct(productId, transactionId);
			}
			else
			{
				// The retry runs only if the wait ends without an exception, and the wait removes
				// itself from waitActions either way, so Restart only cancels waits still pending.
				WaitForSecondsOperation waitAction = new WaitForSecondsOperation(Env.netflow.GetOperationTimeout(Zenmetor.ContractKiller3.Game.Server.OperationCode.ResendRequestLater), null);
				waitAction.finished += delegate
				{
					if (waitAction.exception == null)
					{
						this.ValidateOnServerAndGrantIAP(productId, transactionId, receipt, androidReceipt);
					}
					this.waitActions.Remove(waitAction);
				};
				this.waitActions.Add(waitAction);
			}
		}

		/// <summary>
		/// Ignores productId and always gives the configured default price in USD.
		/// </summary>
		public static void GetPriceAndCurrency(IAPRef iap, string productId, out decimal price, out string currency)
		{
			price = (decimal)iap.Get_default_price();
			currency = "USD";
		}

		public override void Update()
		{
			base.Update();
		}

		/// <summary>
		/// Cancels everything in progress; validationState and iapsState are kept, so a later
		/// BeginIAPs skips revalidation after a success.
		/// </summary>
		public void Restart()
		{
			this.productsBeingValidatedOnServer.Clear();
			global::Services.IAPs._iap.StopProcessing();
			this.activeTransactions.Clear();
			this.EndIAPs();
			// Iterating from the end keeps indexes valid even if a cancellation's finished handler
			// removes its entry from the list.
			for (int i = this.waitActions.Count - 1; i >= 0; i--)
			{
				this.waitActions[i].Cancel();
			}
			this.waitActions.Clear();
		}

		/// <summary>
		/// Returns null when the store has no validated list or no product with exactly this id.
		/// </summary>
		public IIAPProduct GetIAPProduct(IAPRef iap)
		{
			string productId = iap.Get_product_id();
			IEnumerable<IIAPProduct> source = global::Services.IAPs._iap.GetValidatedProducts();
			IIAPProduct iIAPProduct;
            if (source == null)
            {
                iIAPProduct = null;
            }
            else
            {
                iIAPProduct = Enumerable.FirstOrDefault(source, (IIAPProduct p) =>
                {
                  return productId == p.productIdentifier;
                });
            }
			return iIAPProduct;
		}

		/// <summary>
		/// Finalizes the store transaction and removes one entry for the SKU, so later receipts for
		/// it are validated again.
		/// </summary>
		public void FinalizeServerValidationForProduct(string productId, string transactionId)
		{
			global::Services.IAPs._iap.FinalizeTransaction(transactionId);
			this.productsBeingValidatedOnServer.Remove(productId);
		}

		/// <summary>
		/// Null until validation succeeds, for unknown products and when prices match. Both prices
		/// are compared as floats: a default of 4.99 with a store price of 2.99 gives salePrice
		/// 2.99.
		/// </summary>
		public IAPs.SaleState GetIAPSaleState(IAPRef iap)
		{
			if (this.validationState != IAPs.IAPsValiding.SUCCESSED)
			{
				return null;
			}
			IIAPProduct iIAPProduct = Enumerable.FirstOrDefault<IIAPProduct>(global::Services.IAPs._iap.GetValidatedProducts(), (IIAPProduct p) => {
				return p.productIdentifier == iap.Get_product_id();
			});
			if (iIAPProduct != null && (float)iIAPProduct.price != iap.Get_default_price())
			{
				return new IAPs.SaleState
				{
					salePrice = (float)iIAPProduct.price
				};
			}
			return null;
		}

		/// <summary>
		/// Reads a per-store flag from the game reference; a missing flag means GVS is used.
		/// </summary>
		public bool UseGVSValidation()
		{
			bool result = false;
			if (Properties.IsBuildAmazon())
			{
				result = RefUtils.GetBoolOrDefault(Env.play.reference, "use_gvs_validation_for_amazon", true);
			}
			else
			{
				result = RefUtils.GetBoolOrDefault(Env.play.reference, "use_gvs_validation_for_googleplay", true);
			}
			return result;
		}

		/// <summary>
		/// Looks up the IAP reference under the shortened subscription name, then tracks revenue
		/// from its default price and reports the purchase to game analytics.
		/// </summary>
		private void TrackSubscriptionPurchase(string productId, string transactionId)
		{
			string shortName = AIAP_Wrapper.Instance.ShortenedSubName(productId);
			ADebug.Log("DDD: TrackSubscriptionPurchase " + shortName);
			IAPRef iapRef = RefUtils.FindIAPRefByPlatform(Env.play.reference, shortName, PlatformType.ANDROID);
			if (iapRef != null)
			{
				decimal price;
				string currency;
				global::Services.IAPs.GetPriceAndCurrency(iapRef, productId, out price, out currency);
				Zenmetor.Plugins.AStats.Adjust.TrackRevenueInUsd(Convert.ToDecimal(iapRef.Get_default_price()));
				Analytics.IAPContext context = new Analytics.IAPContext
				{
					iap = iapRef,
					origin = Analytics.IAPContext.Origin.STORE,
					transactionId = transactionId
				};
				Env.gameAnalytics.TrackRevenue(context);
			}
		}

		/// <summary>
		/// The id is lowercased, and ids containing "sub" are expanded to the full subscription id
		/// before lookup; for example "Gold_Pack" is looked up as "gold_pack". Returns -1.0 when no
		/// prices were received or the key is missing.
		/// </summary>
		public double GetPriceValueByProductId(string product_id)
		{
			if (this._currencyRecievedItemsPriceValues.Count > 0)
			{
				string key = null;
				if (product_id.ToLower().Contains("sub"))
				{
					key = GWH_Wrapper.Instance.GetFullProductId(product_id.ToLower());
				}
				else
				{
					key = product_id.ToLower();
				}
				decimal num;
				if (this._currencyRecievedItemsPriceValues.TryGetValue(key, out num))
				{
					UnityEngine.Debug.Log("DDD: item.price " + num);
					return (double)num;
				}
			}
			UnityEngine.Debug.Log("DDD: wrong product_id " + product_id);
			return -1.0;
		}

		/// <summary>
		/// Uses the same key rules as GetPriceValueByProductId and returns an empty string when no
		/// currency is known.
		/// </summary>
		public string GetCurrencyCodeByProductId(string product_id)
		{
			if (this._currencyItemsRecieved.Count > 0)
			{
				string key = null;
				if (product_id.ToLower().Contains("sub"))
				{
					key = GWH_Wrapper.Instance.GetFullProductId(product_id.ToLower());
				}
				else
				{
					key = product_id.ToLower();
				}
				string text;
				if (this._currencyItemsRecieved.TryGetValue(key, out text))
				{
					UnityEngine.Debug.Log("DDD: item.currency code " + text);
					return text;
				}
			}
			UnityEngine.Debug.Log("DDD: wrong product_id " + product_id);
			return string.Empty;
		}
	}
}
