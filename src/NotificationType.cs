// NotificationManager indexes its colours (red, green, gray) and icons (cross, tick) by this order.
public enum NotificationType
{
    ERROR,
    SUCCESS,
    INFO
}
