/*
 * Stand-in for the iOS device's native side of DllImport("__Internal"): the app controller's
 * lifecycle, notification and open-URL callbacks (IOSMyAppController), UIApplication background
 * tasks (IOSBackgroundTasks) and the App Store billing of StoreKit (StoreIOS).
 * It keeps the callbacks it is handed. There is no device, so its events are raised by the
 * IOSDevice... entry points at the end, which the host and tests call (stubs/iOS/IOSDevice.cs).
 * The App Store answers prices at once, and every payment as failed (cancelled): only a caller of
 * IOSDeviceCompletePurchase completes one. Callbacks run on the calling thread.
 */
#include <pthread.h>
#include <stdint.h>
#include <stdlib.h>
#include <string.h>

#define EXPORT __attribute__((visibility("default")))

static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;

static char *copy_string(const char *s)
{
	return s ? strdup(s) : NULL;
}

/* ---- app controller (IOSMyAppController) ---- */

typedef void (*void_callback)(void);
typedef void (*string_callback)(const char *);
typedef int (*open_url_callback)(const char *);

static void_callback user_notification_settings_cb;
static string_callback local_notification_cb;
static void_callback enter_background_cb;
static void_callback become_active_cb;
static void_callback will_terminate_cb;
static open_url_callback open_url_cb;
static char *source_application;

EXPORT void IOSSetUserNotificationSettingsCallback(void_callback cb) { user_notification_settings_cb = cb; }
EXPORT void IOSSetApplicationDidReceiveLocalNotificationCallback(string_callback cb) { local_notification_cb = cb; }
EXPORT void IOSSetApplicationDidEnterBackgroundCallback(void_callback cb) { enter_background_cb = cb; }
EXPORT void IOSSetApplicationDidBecomeActiveCallback(void_callback cb) { become_active_cb = cb; }
EXPORT void IOSSetApplicationWillTerminateCallback(void_callback cb) { will_terminate_cb = cb; }
EXPORT void IOSSetApplicationOpenURLCallback(open_url_callback cb) { open_url_cb = cb; }

/* The app was not launched from a notification. */
EXPORT const char *IOSGetLaunchLocalNotificationUserInfo(void) { return NULL; }

/* The source application of the last opened URL; owned here. */
EXPORT const char *IOSGetSourceApplication(void) { return source_application; }

/* No notch. */
EXPORT int IOSGetSafeAreaInset(int sideIndex) { return 0; }

/* ---- background tasks (IOSBackgroundTasks) ---- */

typedef void (*expiring_callback)(uint32_t);

struct task {
	uint32_t id;
	expiring_callback cb;
	struct task *next;
};

static struct task *tasks;
static uint32_t last_task_id;

/* Ids start at 1: 0 is UIBackgroundTaskInvalid. */
EXPORT uint32_t IOSBeginBackgroundTask(expiring_callback cb)
{
	struct task *t = malloc(sizeof *t);
	pthread_mutex_lock(&lock);
	t->id = ++last_task_id;
	t->cb = cb;
	t->next = tasks;
	tasks = t;
	pthread_mutex_unlock(&lock);
	return t->id;
}

EXPORT void IOSEndBackgroundTask(uint32_t taskId)
{
	pthread_mutex_lock(&lock);
	for (struct task **p = &tasks; *p; p = &(*p)->next) {
		if ((*p)->id == taskId) {
			struct task *t = *p;
			*p = t->next;
			free(t);
			break;
		}
	}
	pthread_mutex_unlock(&lock);
}

/* ---- App Store billing (StoreIOS) ---- */

typedef void (*product_info_callback)(const char *productId, const char *formattedPrice, double price,
	const char *currency, const char *locale, const char *title, const char *description);
typedef void (*item_purchased_callback)(const char *productId, const char *transactionId, int isRestored,
	const unsigned char *receipt);
typedef void (*payment_failed_callback)(const char *productId, const char *transactionId, int error);

/* IStore.StoreError */
enum { StoreErrorPaymentCancelled = 1 };

static product_info_callback product_info_cb;
static void_callback before_item_purchased_cb;
static item_purchased_callback item_purchased_cb;
static payment_failed_callback payment_failed_cb;
static void_callback restore_finished_cb;
static string_callback promo_iap_cb;

/*
 * Calls item_purchased_cb with the whole receipt. .NET marshals the callback's byte[] receipt,
 * which has no length, as a one-byte array (and NULL as null), so IOSDevice.cs sets this.
 */
typedef void (*item_purchased_invoker)(item_purchased_callback cb, const char *productId,
	const char *transactionId, int isRestored, const unsigned char *receipt, int receiptLength);
static item_purchased_invoker item_purchased_inv;

struct product {
	char *id;
	int prices_asked;
	int payments_requested;
	char *purchased_transaction;
	char *finalized_transaction;
	struct product *next;
};

static struct product *products;

/* The product's state, added on first use; call with lock held. */
static struct product *product(const char *id)
{
	struct product *p;
	for (p = products; p; p = p->next) {
		if (strcmp(p->id, id) == 0) {
			return p;
		}
	}
	p = calloc(1, sizeof *p);
	p->id = strdup(id);
	p->next = products;
	products = p;
	return p;
}

static void set_string(char **field, const char *value)
{
	free(*field);
	*field = copy_string(value);
}

EXPORT void IOSAppStoreBillingInit(product_info_callback cb1, void_callback cb2, item_purchased_callback cb3,
	payment_failed_callback cb4, void_callback cb5, string_callback cb6)
{
	product_info_cb = cb1;
	before_item_purchased_cb = cb2;
	item_purchased_cb = cb3;
	payment_failed_cb = cb4;
	restore_finished_cb = cb5;
	promo_iap_cb = cb6;
}

EXPORT void IOSAppStoreBillingDestroy(void)
{
	IOSAppStoreBillingInit(NULL, NULL, NULL, NULL, NULL, NULL);
}

/* Every product is on sale for $0.99. Answered before returning: the ids are freed after the call. */
EXPORT void IOSAppStoreBillingRequestPrices(const char **productIds, int size)
{
	for (int i = 0; i < size; i++) {
		pthread_mutex_lock(&lock);
		product(productIds[i])->prices_asked++;
		pthread_mutex_unlock(&lock);
		if (product_info_cb) {
			product_info_cb(productIds[i], "$0.99", 0.99, "USD", "en_US", productIds[i], "Stand-in product");
		}
	}
}

/* Prices are answered at once, so nothing is pending. */
EXPORT void IOSAppStoreBillingCancelRequestPrices(void) { }

EXPORT int IOSAppStoreBillingCanMakePayments(void) { return 1; }

/* The payment sheet is never paid: the user cancels. */
EXPORT void IOSAppStoreBillingRequestPayment(const char *productId)
{
	pthread_mutex_lock(&lock);
	product(productId)->payments_requested++;
	pthread_mutex_unlock(&lock);
	if (payment_failed_cb) {
		payment_failed_cb(productId, NULL, StoreErrorPaymentCancelled);
	}
}

EXPORT void IOSAppStoreBillingFinalizePayment(const char *productId, const char *transactionId)
{
	pthread_mutex_lock(&lock);
	set_string(&product(productId)->finalized_transaction, transactionId);
	pthread_mutex_unlock(&lock);
}

/* Nothing was bought on this device before. */
EXPORT void IOSAppStoreBillingRestoreCompletedTransactions(void)
{
	if (restore_finished_cb) {
		restore_finished_cb();
	}
}

/* ---- the device's events, raised by the host and tests ---- */

EXPORT void IOSDeviceEnterBackground(void) { if (enter_background_cb) enter_background_cb(); }
EXPORT void IOSDeviceBecomeActive(void) { if (become_active_cb) become_active_cb(); }
EXPORT void IOSDeviceWillTerminate(void) { if (will_terminate_cb) will_terminate_cb(); }
EXPORT void IOSDeviceUserNotificationSettingsChanged(void) { if (user_notification_settings_cb) user_notification_settings_cb(); }

EXPORT void IOSDeviceReceiveLocalNotification(const char *userInfoJson)
{
	if (local_notification_cb) {
		local_notification_cb(userInfoJson);
	}
}

/* Another app opens a URL of this one; the callback's answer, 0 without one. */
EXPORT int IOSDeviceOpenUrl(const char *sourceApplication)
{
	pthread_mutex_lock(&lock);
	set_string(&source_application, sourceApplication);
	pthread_mutex_unlock(&lock);
	return open_url_cb ? open_url_cb(sourceApplication) : 0;
}

/* The registered open-URL callback, so a caller can reach the managed handler without native frames. */
EXPORT open_url_callback IOSDeviceGetOpenUrlCallback(void) { return open_url_cb; }

/* The task's time is up: 1 if it was running and its expiry callback was called, 0 if it has ended. */
EXPORT int IOSDeviceExpireBackgroundTask(uint32_t taskId)
{
	expiring_callback cb = NULL;
	pthread_mutex_lock(&lock);
	for (struct task *t = tasks; t; t = t->next) {
		if (t->id == taskId) {
			cb = t->cb;
		}
	}
	pthread_mutex_unlock(&lock);
	if (!cb) {
		return 0;
	}
	cb(taskId);
	return 1;
}

EXPORT void IOSDeviceSetItemPurchasedInvoker(item_purchased_invoker invoker) { item_purchased_inv = invoker; }

/* The App Store completes a payment: 1 if it reached the billing callbacks, 0 if billing is not initialised. */
EXPORT int IOSDeviceCompletePurchase(const char *productId, const char *transactionId, int isRestored,
	const unsigned char *receipt, int receiptLength)
{
	pthread_mutex_lock(&lock);
	set_string(&product(productId)->purchased_transaction, transactionId);
	pthread_mutex_unlock(&lock);
	if (!item_purchased_cb) {
		return 0;
	}
	if (before_item_purchased_cb) {
		before_item_purchased_cb();
	}
	if (item_purchased_inv) {
		item_purchased_inv(item_purchased_cb, productId, transactionId, isRestored, receipt, receiptLength);
	} else {
		static const unsigned char no_receipt[1];
		item_purchased_cb(productId, transactionId, isRestored, receipt ? receipt : no_receipt);
	}
	return 1;
}

EXPORT int IOSDeviceBillingPricesAsked(const char *productId)
{
	pthread_mutex_lock(&lock);
	int count = product(productId)->prices_asked;
	pthread_mutex_unlock(&lock);
	return count;
}

/* The transaction last finalized for the product, or NULL; owned here. */
EXPORT const char *IOSDeviceBillingFinalizedTransaction(const char *productId)
{
	pthread_mutex_lock(&lock);
	const char *transactionId = product(productId)->finalized_transaction;
	pthread_mutex_unlock(&lock);
	return transactionId;
}

/* ---- alerts (NativeAlert): shown one after another; the device's user answers the oldest ---- */

typedef void (*alert_callback)(int positive);

struct alert {
	char *message;
	alert_callback cb;
	struct alert *next;
};

static struct alert *alerts;

EXPORT void IOSNativeAlertShow(const char *message, const char *positiveTitle, const char *negativeTitle, alert_callback cb)
{
	struct alert *a = calloc(1, sizeof *a), **end = &alerts;
	a->message = copy_string(message);
	a->cb = cb;
	pthread_mutex_lock(&lock);
	while (*end) {
		end = &(*end)->next;
	}
	*end = a;
	pthread_mutex_unlock(&lock);
}

/* The message of the alert on screen, or NULL; owned here. */
EXPORT const char *IOSDeviceAlertMessage(void)
{
	return alerts ? alerts->message : NULL;
}

/* Taps a button of the alert on screen; 0 when none is shown. */
EXPORT int IOSDeviceTapAlertButton(int positive)
{
	pthread_mutex_lock(&lock);
	struct alert *a = alerts;
	if (a) {
		alerts = a->next;
	}
	pthread_mutex_unlock(&lock);
	if (!a) {
		return 0;
	}
	a->cb(positive);
	free(a->message);
	free(a);
	return 1;
}
