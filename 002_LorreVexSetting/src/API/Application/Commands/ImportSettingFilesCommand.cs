/*
 * Request for a ValidationConfiguration DTO built from an already opened customize table stream
 * and parameter file stream, with name and comment defaulting to empty strings; unlike the zip
 * request it carries no customize utility stream.
 */
namespace LorreVex.Setting.API.Application.Commands;

using LorreVex.Setting.API.DTO;
using MediatR;
using System.IO;

public class ImportSettingFilesCommand : IRequest<ValidationConfiguration>
{
    public Stream CustomizeTable { get; private set; }
    public Stream ParameterFile { get; private set; }
    public string Name { get; private set; }
    public string Comment { get; private set; }

    public ImportSettingFilesCommand(Stream customizeTable, Stream parameterFile, string name = "", string comment = "")
    {
        this.CustomizeTable = customizeTable;
        this.ParameterFile = parameterFile;
        Name = name;
        Comment = comment;
    }
}
