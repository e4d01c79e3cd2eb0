/*
 * One question with its answer; Answer carries TypeScriptIsNullable, while Question does not.
 */
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Base.DTO
{
    [TypeScript]
    public class GenericQuestionAnswerDto
    {
        public string Question { get; set; }
        [TypeScriptIsNullable]
        public string Answer { get; set; }
    }
}
