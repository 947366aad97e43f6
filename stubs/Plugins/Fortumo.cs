// Stand-in for namespace FortumoPay (Fortumo / NOOK carrier-billing plug-in): every payment comes back Failed and no status is ever Billed.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace FortumoPay
{
	public enum MessageStatus
	{
		Billed,
		Pending,
		Failed,
		NotSent
	}

	public class PaymentRequest
	{
		public string serviceId;
		public string appSecret;
		public int iconAndroidResourceId;
		public string productName;
		public bool consumable;
	}

	public class PaymentResponse
	{
		public MessageStatus billingStatus;
		public string serviceId;
		public string creditAmount;
	}

	public static class Fortumo
	{
		static long lastId;
		static readonly SortedDictionary<long, PaymentResponse> broadcasts = new SortedDictionary<long, PaymentResponse>();

		static Fortumo()
		{
			Engine.OnReset += () => broadcasts.Clear();
		}

		public static void EnablePaymentBroadcast(string permission)
		{
		}

		public static void SetLoggingEnabled(bool enabled)
		{
		}

		public static void MakePayment(PaymentRequest request)
		{
			Debug.Log("[Fortumo] payment for " + (request.productName ?? request.serviceId) + " failed: not billed");
			broadcasts[++lastId] = new PaymentResponse { billingStatus = MessageStatus.Failed, serviceId = request.serviceId, creditAmount = "0" };
		}

		// The id of the oldest payment result not yet pulled, 0 when there is none.
		public static long PullBroadcastMessageId()
		{
			foreach (long id in broadcasts.Keys)
				return id;
			return 0;
		}

		public static void QueryPaymentResponse(long messageId, Action<PaymentResponse> callback)
		{
			PaymentResponse response;
			if (broadcasts.TryGetValue(messageId, out response) && broadcasts.Remove(messageId))
				callback(response);
		}

		/// <summary>
		/// Fixed at NotSent here; Fortumo's plug-in looks up the product's billing status.
		/// </summary>
		public static MessageStatus GetNonConsumablePaymentStatus(string serviceId, string appSecret, string productName)
		{
			return MessageStatus.NotSent;
		}

		// The stand-in's control surface, for tests only (nothing in the game or the console calls it):
		// a Billed payment result for serviceId, crediting creditAmount, waits to be pulled.
		public static void TestCompletePayment(string serviceId, string creditAmount)
		{
			Debug.Log("[Fortumo] payment for " + serviceId + " billed (test)");
			broadcasts[++lastId] = new PaymentResponse { billingStatus = MessageStatus.Billed, serviceId = serviceId, creditAmount = creditAmount };
		}
	}
}
