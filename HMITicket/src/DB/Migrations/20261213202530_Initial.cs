/*
 * Creates the terminal's SQLite schema in one step: the settings table keyed by name, the tables
 * for devices, barriers, events, granted-list passes and sync status, the one status row that DB2
 * seeds, and an index. Up creates Barriers after Devices, because its foreign key needs Devices to
 * exist. Down drops Barriers first and Devices last. Dates are stored as TEXT and booleans as
 * INTEGER, since SQLite has no column types of its own for them.
 */
using System;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace HMITicket.DB.Migrations
{
    /// <inheritdoc />
    public partial class Initial : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Name is the primary key, so a setting has at most one row; DB2.SaveConfig finds it
            // by name to choose between adding and updating. Value may be null.
            migrationBuilder.CreateTable(
                name: "Configs",
                columns: table => new
                {
                    Name = table.Column<string>(type: "TEXT", nullable: false),
                    Value = table.Column<string>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Configs", x => x.Name);
                });

            // Sqlite:Autoincrement gives the column the AUTOINCREMENT keyword, so SQLite never
            // hands out the id of a deleted row again; the same holds for the other tables' ids.
            migrationBuilder.CreateTable(
                name: "Devices",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Devices", x => x.Id);
                });

            // An event needs both When and Upd, since neither column takes null.
            migrationBuilder.CreateTable(
                name: "Events",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    When = table.Column<DateTime>(type: "TEXT", nullable: false),
                    Upd = table.Column<DateTime>(type: "TEXT", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Events", x => x.Id);
                });

            // Deleted is kept as 0 or 1, and neither count takes null, so a row always carries a
            // number for each direction.
            migrationBuilder.CreateTable(
                name: "GrantedList",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    End = table.Column<DateTime>(type: "TEXT", nullable: false),
                    Deleted = table.Column<bool>(type: "INTEGER", nullable: false),
                    InCount = table.Column<int>(type: "INTEGER", nullable: false),
                    OutCount = table.Column<int>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_GrantedList", x => x.Id);
                });

            migrationBuilder.CreateTable(
                name: "Status",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    LastAccessLogSent = table.Column<DateTime>(type: "TEXT", nullable: false),
                    LastWhitelistRequest = table.Column<DateTime>(type: "TEXT", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Status", x => x.Id);
                });

            migrationBuilder.CreateTable(
                name: "Barriers",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    DeviceId = table.Column<int>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Barriers", x => x.Id);
                    // Deleting a device deletes its barriers with it.
                    table.ForeignKey(
                        name: "FK_Barriers_Devices_DeviceId",
                        column: x => x.DeviceId,
                        principalTable: "Devices",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // The status row is seeded with Id 1 and both dates at 0001-01-01 00:00, the default
            // DateTime that DB2's HasData leaves in place. The row therefore exists before any
            // code runs and can be looked up rather than inserted.
            migrationBuilder.InsertData(
                table: "Status",
                columns: new[] { "Id", "LastAccessLogSent", "LastWhitelistRequest" },
                values: new object[] { 1, new DateTime(1, 1, 1, 0, 0, 0, 0, DateTimeKind.Unspecified), new DateTime(1, 1, 1, 0, 0, 0, 0, DateTimeKind.Unspecified) });

            // SQLite does not index a foreign-key column by itself; this index serves finding a
            // device's barriers and the cascade on delete.
            migrationBuilder.CreateIndex(
                name: "IX_Barriers_DeviceId",
                table: "Barriers",
                column: "DeviceId");
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Barriers goes first because its foreign key points at Devices, which is dropped
            // last.
            migrationBuilder.DropTable(
                name: "Barriers");

            migrationBuilder.DropTable(
                name: "Configs");

            migrationBuilder.DropTable(
                name: "Events");

            migrationBuilder.DropTable(
                name: "GrantedList");

            migrationBuilder.DropTable(
                name: "Status");

            migrationBuilder.DropTable(
                name: "Devices");
        }
    }
}
