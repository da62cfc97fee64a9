/*
 * One entry per logged command: its name, a text content, who ran it and when.
 */
using System;

namespace NordeFen.UnattendedWeighing.Entities
{
    public class OperationLog
    {
        public int Id { get; set; }
        public string CommandName { get; set; }
        public string Content { get; set; }
        public string Operator { get; set; }
        public DateTime CreateTime { get; set; }
    }
}
