/*
 * Maps the current row of a navigation node query onto a NavigationNode by fixed column position;
 * the node stored procedures use it as their row callback.
 */
using GarneRel.DAL.Interfaces;
using GarneRel.Services.Models;
using System;

namespace GarneRel.Services.Util
{
    public static class Readers
    {
        public static NavigationNode PopulateNavigationNode(ISqlDataReaderWrapper reader)
        {
            var definition = (reader.IsDBNull(2) ? string.Empty : reader.GetString(2));
            var guid = reader.GetGuid(0);
            var hasImage = reader.GetBoolean(9);
            // Only the date part of column 8 is kept, so the icon URL built next changes when the
            // modification day changes. A node edited on two different days gets two different
            // query strings, but two edits on the same day share one.
            var modified = reader.GetDateTime(8).Date;
            var url = String.Format("/Home/NavigationNodeImage/{0}?{1}", guid, modified);
            var iconClass = (reader.IsDBNull(11) ? string.Empty : reader.GetString(11));

            var node = new NavigationNode
            {
                Id = guid,
                ParentId = (reader.IsDBNull(1) ? (Guid?)null : reader.GetGuid(1)),
                Definition = definition,
                DisplayString = reader.GetString(3),
                Ordinal = reader.GetInt32(4),
                Sealed = reader.GetBoolean(5),
                Icon = url,
                IconClass = iconClass,
                IsVisible = reader.GetBoolean(6),
                IsPublic = reader.GetBoolean(7),
                HasImage = hasImage,
                LocationId = reader.GetGuid(10)
            };
            return node;
        }
    }
}
