// Stand-in for GALREVAN.Framework.Logging.Models (not served): the audit-log event and its actions.
namespace GALREVAN.Framework.Logging.Models.Enums
{
    public enum ActionEvent
    {
        Update,
        Delete
    }
}

namespace GALREVAN.Framework.Logging.Models.IntegrationEvents
{
    using GALREVAN.Framework.Logging.Models.Enums;

    public class LogTrackingCreateEvent
    {
        public LogTrackingCreateEvent(Guid applicationId, Guid id, string serviceName, Guid userId, string moduleName,
            ActionEvent action, string objectType, string objectId, string description, DateTime time)
        {
            ApplicationId = applicationId;
            Id = id;
            ServiceName = serviceName;
            UserId = userId;
            ModuleName = moduleName;
            Action = action;
            ObjectType = objectType;
            ObjectId = objectId;
            Description = description;
            Time = time;
        }

        public Guid ApplicationId { get; }
        public Guid Id { get; }
        public string ServiceName { get; }
        public Guid UserId { get; }
        public string ModuleName { get; }
        public ActionEvent Action { get; }
        public string ObjectType { get; }
        public string ObjectId { get; }
        public string Description { get; }
        public DateTime Time { get; }
    }
}
