-- Stands in for SQL Server: the T-SQL built-ins that the project's SQL calls and PostgreSQL lacks.
create function isnull(anycompatible, anycompatible) returns anycompatible
    language sql immutable as 'select coalesce($1, $2)';

create function getdate() returns timestamp
    language sql stable as 'select localtimestamp';

-- '+' on text is string concatenation, as in T-SQL.
create operator + (leftarg = text, rightarg = text, function = textcat);
